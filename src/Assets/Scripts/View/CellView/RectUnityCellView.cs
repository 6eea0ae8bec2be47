using System;
using Gamelogic;

namespace Assets.Scripts.View.CellView
{
	/// <summary>
	/// Square cells rotate in 90-degree steps. A side name outside the enum makes Enum.Parse throw
	/// before the switch runs.
	/// </summary>
	public class RectUnityCellView : UnityCellView
	{
        public override void ApplySideRotation(string sideStr, bool isMirrored)
        {
            var transform = gameObject.transform;

            var go = transform.Find("ShapeParts");

            switch ((Side) Enum.Parse(typeof (Side), sideStr))
            {
                case Side.Right:
                    go.SetLocalRotationZ(0);
                    break;
                case Side.Left:
                    go.SetLocalRotationZ(180);
                    break;
                case Side.Up:
                    go.SetLocalRotationZ(90);
                    break;
                case Side.Down:
                    go.SetLocalRotationZ(-90);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            go.SetScaleX(isMirrored ? -1 : 1);
        }

        public override void UpdatePinSprites(PuzzleCell cell)
        {
        }

        public override void DisableAllPinSprites(PuzzleCell cell)
        {
        }

        
    }
}
