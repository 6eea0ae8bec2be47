using System;
using Gamelogic;

namespace Assets.Scripts.View.CellView
{
    public class FlatHexUnityCellView : UnityCellView
    {
        /// <summary>
        /// Each step is a further -60 degrees, following the FlatHexSide order. A negative X scale
        /// mirrors the parts around the cell centre.
        /// </summary>
        public override void ApplySideRotation(string sideStr, bool isMirrored)
        {
            var transform = gameObject.transform;

            var go = transform.Find("ShapeParts");

            switch ((FlatHexSide) Enum.Parse(typeof (FlatHexSide), sideStr))
            {
                case FlatHexSide.Right:
                    go.SetLocalRotationZ(0);
                    break;                
                case FlatHexSide.Down:
                    go.SetLocalRotationZ(-60);
                    break;
                case FlatHexSide.Left:
                    go.SetLocalRotationZ(-120);
                    break;
                case FlatHexSide.Up:
                    go.SetLocalRotationZ(-180);
                    break;
                case FlatHexSide.H:
                    go.SetLocalRotationZ(-240);
                    break;
                case FlatHexSide.X:
                    go.SetLocalRotationZ(-300);
                    break;
            }
            go.SetScaleX(isMirrored ? -1 : 1);
        }

        /// <summary>
        /// Hex cells do not recolour pin sprites.
        /// </summary>
        public override void UpdatePinSprites(PuzzleCell cell)
        {
        }

        public override void DisableAllPinSprites(PuzzleCell cell)
        {
        }

    }
}
