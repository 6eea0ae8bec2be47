/*
 * Turns a square cell's stored pins into the pins on its current side and mirroring, and marks the
 * pins that meet a neighbour's pins on a shared side.
 */
using System;
using Assets.Scripts.Domain;
using Gamelogic;

namespace Assets.Scripts.Grid
{
    public class RectCellBehaviour : ICellBehaviour
    {
        public JsonPuzzleParts Parts { get { return Singleton<Main>.Instance.Parts; } }
        public Pins GetBySide(PuzzleCell cell)
        {
            return GetBySide(cell.Side, cell.OriginalPins);
        }

        public static Pins GetBySide(string side, Pins originalPins)
        {
            // Enum.Parse throws on a side name that is not a Side member; a member other than
            // these four returns null.
            var dir = (Side)Enum.Parse(typeof (Side), side);

            switch (dir)
            {
                case Side.Right:
                    return originalPins;
                case Side.Down:
                    // Each quarter turn from Right shifts the pins by one more side, so Down is 1,
                    // Left 2 and Up 3.
                    return originalPins.Shift(1);
                case Side.Left:
                    return originalPins.Shift(2);
                case Side.Up:
                    return originalPins.Shift(3);
            }

            return null;
        }

        public Pins GetPins(PuzzleCell cell)
        {
            var dir = (Side) Enum.Parse(typeof (Side), cell.Side);

            var baseBySide = GetBySide(cell);

            if (!cell.IsMirrored) return baseBySide;

            // A mirrored cell facing Right or Left flips left-right; one facing Up or Down flips
            // up-down.
            if (dir == Side.Right || dir == Side.Left)
            {
                return baseBySide.MirorLR();
            }

            return baseBySide.MirorUD();


        }

        public void CheckNeighbour(PuzzleCell cell, int dir, PuzzleCell puzzleCell)
        {
            var pins = cell.Pins.sides[dir];
            // The opposite side is dir plus two modulo four, so direction 1 is compared with side
            // 3.
            var other = puzzleCell.Pins.sides[(dir + 2) % 4];

            // Facing sides run in opposite directions, so Pin1 pairs with the other's Pin2. States
            // are only set true here and are never cleared.
            if (pins.Pin1 && other.Pin2)
            {
                cell.PinStates.sides[dir].Pin1 = true;
            }

            if (pins.Pin2 && other.Pin1)
            {
                cell.PinStates.sides[dir].Pin2 = true;
            }

            if (pins.PinM && other.PinM)
            {
                cell.PinStates.sides[dir].PinM = true;
            }
        }

    }
}
