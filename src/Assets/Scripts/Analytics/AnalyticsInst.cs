/*
 * Hands analytics start-up to the current platform once ManualStart is called.
 */
using Assets.Scripts.Controllers.Platform;
using Gamelogic;

namespace Assets.Scripts.Analytics
{
    public class AnalyticsInst : Singleton<AnalyticsInst>
    {
        public void ManualStart()
        {
            Platf.Inst.InitAnalytics();
        }
    }
}
