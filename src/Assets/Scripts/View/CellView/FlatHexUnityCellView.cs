/*
 * Renders hexagon cells. It turns the ShapeParts child 60 degrees clockwise per side step, from 0
 * for Right to -300 for X, and flips it horizontally when mirrored. Pin sprite updates do nothing
 * for hexagons.
 */
using System;
using Gamelogic;

namespace Assets.Scripts.View.CellView
{
    public class FlatHexUnityCellView : UnityCellView
    {
        public override void ApplySideRotation(string sideStr, bool isMirrored)
        {
            var shapeParts = gameObject.transform.Find("ShapeParts");

            // Enum.Parse throws if the side name is not a FlatHexSide member.
            switch ((FlatHexSide) Enum.Parse(typeof (FlatHexSide), sideStr))
            {
                case FlatHexSide.Right:
                    shapeParts.SetLocalRotationZ(0);
                    break;                
                case FlatHexSide.Down:
                    shapeParts.SetLocalRotationZ(-60);
                    break;
                case FlatHexSide.Left:
                    shapeParts.SetLocalRotationZ(-120);
                    break;
                case FlatHexSide.Up:
                    shapeParts.SetLocalRotationZ(-180);
                    break;
                case FlatHexSide.H:
                    shapeParts.SetLocalRotationZ(-240);
                    break;
                case FlatHexSide.X:
                    shapeParts.SetLocalRotationZ(-300);
                    break;
            }
            // A negative X scale mirrors the parts after the rotation is applied.
            shapeParts.SetScaleX(isMirrored ? -1 : 1);
        }

        public override void UpdatePinSprites(PuzzleCell cell)
        {
        }

        public override void DisableAllPinSprites(PuzzleCell cell)
        {
        }

    }
}
