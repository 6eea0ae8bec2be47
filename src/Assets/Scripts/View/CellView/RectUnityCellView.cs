/*
 * Renders square cells. It turns the ShapeParts child to the side (0 for Right, 90 for Up, 180 for
 * Left, -90 for Down) and mirrors it with a negative X scale. Pin sprite updates do nothing.
 */
using System;
using Gamelogic;

namespace Assets.Scripts.View.CellView
{
	public class RectUnityCellView : UnityCellView
	{
        public override void ApplySideRotation(string sideStr, bool isMirrored)
        {
            var shapeParts = gameObject.transform.Find("ShapeParts");

            switch ((Side) Enum.Parse(typeof (Side), sideStr))
            {
                case Side.Right:
                    shapeParts.SetLocalRotationZ(0);
                    break;
                case Side.Left:
                    shapeParts.SetLocalRotationZ(180);
                    break;
                case Side.Up:
                    shapeParts.SetLocalRotationZ(90);
                    break;
                case Side.Down:
                    shapeParts.SetLocalRotationZ(-90);
                    break;
                // Any parsed value outside the four sides is rejected with an exception.
                default:
                    throw new ArgumentOutOfRangeException();
            }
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
