/*
 * The drawing of one cell: its number, background, highlight, mode, turn and mirror, shape,
 * stripes, angle, pin sprites and connected state. Most of these are set from a PuzzleCell.
 */
namespace Assets.Scripts.View.CellView
{
    public interface ICellView
    {
        void Init();
        void UpdateNumberText(string numberText);
        void SetBg(PuzzleCell cell);
        void UpdateHighlight(PuzzleCell cell);
        void ApplyMode(PuzzleCell cell);
        void ApplySideRotation(string side, bool isMirrored);
        void UpdateShape(PuzzleCell cell);
        void ShowConnected(PuzzleCell cell);
        void UpdateStripes();
        void SetAngle(float angle);
        void UpdatePinSprites(PuzzleCell cell);
        void DisableAllPinSprites(PuzzleCell cell);
    }
}
