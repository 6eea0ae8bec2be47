/*
 * Implements every ICellView member as a no-op, so a PuzzleCell can run its setters, pin parsing
 * and color logic without a scene object to draw.
 */
namespace Assets.Scripts.View.CellView
{
    public class NullCellView : ICellView
    {
        public void Init()
        {
        }

        public void UpdateNumberText(string numberText)
        {
        }

        public void SetBg(PuzzleCell cell)
        {
        }

        public void UpdateHighlight(PuzzleCell cell)
        {
        }

        public void ApplyMode(PuzzleCell cell)
        {
        }

        public void ApplySideRotation(string side, bool isMirrored)
        {
        }

        public void UpdateShape(PuzzleCell cell)
        {
        }

        public void ShowConnected(PuzzleCell cell)
        {
        }

        public void UpdateStripes()
        {
        }

        /// <summary>
        /// The angle is accepted and discarded, like every other update here.
        /// </summary>
        public void SetAngle(float angle)
        {
        }

        public void UpdatePinSprites(PuzzleCell cell)
        {
        }

        public void DisableAllPinSprites(PuzzleCell cell)
        {
        }
    }
}
