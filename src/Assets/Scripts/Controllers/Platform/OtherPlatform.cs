/*
 * Keeps every base default except a fixed player id, which MyName also returns.
 */
using I2.Loc;
using Assets.MeldeFen.Common.Platform;

namespace Assets.Scripts.Controllers.Platform
{
    public class OtherPlatform : AbstractPlatform
    {
        public override string PlayerId
        {
            get { return "someTestId"; }
        }
    }
}
