/*
 * Declares a cell behaviour's parts, a cell's pins and a check against the neighbour in direction
 * dir.
 */
using Assets.Scripts.Domain;

namespace Assets.Scripts.Grid
{
    public interface ICellBehaviour
    {
        JsonPuzzleParts Parts { get; }
        Pins GetPins(PuzzleCell cell);
        void CheckNeighbour(PuzzleCell cell, int dir, PuzzleCell puzzleCell);
    }
}
