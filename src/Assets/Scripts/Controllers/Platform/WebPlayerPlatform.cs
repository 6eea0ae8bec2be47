/*
 * Adds nothing, so every base platform default applies unchanged.
 */
using Assets.MeldeFen.Common.Platform;
using I2.Loc;

namespace Assets.Scripts.Controllers.Platform
{
    public class WebPlayerPlatform : AbstractPlatform
    {
    }
}
