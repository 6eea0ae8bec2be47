using Assets.Scripts.Domain;

namespace Assets.Scripts.Grid
{
    public partial class FlatTriGridBehaviour
    {
        /// <summary>
        /// Triangles have no mirrored rotations, so generation never asks for this; it mirrors as
        /// the square board does.
        /// </summary>
        protected override Pins MirrorBySide(Pins pins, string side)
        {
            return pins.MirrorBySide(side);
        }
    }
}
