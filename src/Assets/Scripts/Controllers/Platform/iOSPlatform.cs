/*
 * Adds nothing, so every base platform default applies unchanged.
 */
using I2.Loc;
using Assets.MeldeFen.Common.Platform;
using Assets.Scripts;

namespace Assets.Scripts.Controllers.Platform
{
    public class iOSPlatform : AbstractPlatform {
    }
}
