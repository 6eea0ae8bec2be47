/*
 * Drag-and-drop swapping of puzzle cells during play. Mouse down picks the cell under the pointer,
 * moves its object off the board plane and records its start position and pointer offset. Mouse
 * move keeps the object under the pointer and redoes highlighting only when the hovered cell
 * changes. Mouse up swaps the dragged cell with the highlighted target, puts the object back and
 * checks for a win. The fields carry this state between calls, and a null go means no drag is
 * active.
 */
using Assets.Scripts;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts
{
    public class InGameMouseHandler : AbstractHandler, IMouseHandler
    {
        Vector3 screenPoint;
        Vector3 offset;
        Transform tr;
        GameObject go;
        PuzzleCell dragCell;
        PuzzleCell onDownCell;
        Vector3 onDownPosition;
        PuzzleCell onMoveCell;
        /// <summary>
        /// Set when a press is used to pick a hint cell, so the matching release does nothing.
        /// </summary>
        bool skipMouseUp;

        public void OnMouseDown(Vector3 worldPosition)
        {
            Assets.Scripts.Controllers.Platform.Platf.Inst.SetHighFramerate();

            onDownCell = gridSetup.GetCell(worldPosition);

            dragCell = onDownCell;

            // Cells marked CantDrag start no drag, since go is not set.
            if (dragCell.CantDrag)
                return;

            // While a hint is in use, the press selects the cell for the hint instead of starting
            // a drag.
            if (Views.boardViewHandler.IsUsingHint)
            {
                Main.Instance.OnHintSelected(dragCell);
                skipMouseUp = true;
                return;
            }

            go = dragCell.gameObject;

            tr = go.transform;

            // Local z goes from 0 to -5 while dragging, and OnMouseUp sets it back to 0.
            tr.SetLocalZ(-5);

            onDownPosition = tr.position;
            screenPoint = Camera.main.WorldToScreenPoint(onDownPosition);
            // The offset is the object's position minus the pointer's world position at the
            // object's screen depth. Adding it back on each move keeps the grabbed point under the
            // pointer, so the object does not jump.
            offset = onDownPosition - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
        }

        public void OnMouseMove()
        {
            if (go == null) return;

            Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            tr.position = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;

            Vector3 worldPosition = GridBuilderUtils.ScreenToWorld(root, Input.mousePosition);

            var cell = onMoveCell;
            
            onMoveCell = gridSetup.Contains(worldPosition) ? gridSetup.GetCell(worldPosition) : null;

            // If the hovered cell is the same as last time, highlighting is skipped. Entering or
            // leaving the grid still counts as a change, because onMoveCell becomes null outside
            // it.
            if (ReferenceEquals(onMoveCell, cell))
                return;

            Highlight(worldPosition);
        }

        void Highlight(Vector3 worldPosition)
        {
            gridSetup.HiglightOff();

            // A target is highlighted only when it is inside the grid, is not the dragged cell and
            // passes CanInteractWith.
            if (gridSetup.Contains(worldPosition) && !ReferenceEquals(gridSetup.GetCell(worldPosition), onDownCell))
            {
                if (!onDownCell.CanInteractWith(gridSetup.GetCell(worldPosition)))
                    return;

                gridSetup.GetCell(worldPosition).HighlightOn = true;
            }
        }

        public void OnMouseUp()
        {
            // Runs before the skip and go checks, so the framerate is lowered even when no drag
            // started.
            S.SetLowFramerate();

            if (skipMouseUp)
            {
                skipMouseUp = false;
                return;
            }

            if (go == null) return;

            if (gridSetup.HasAnyHighlight)
            {
                var selected = gridSetup.FirstHighlightedCell;

                if (!selected.CantDrag)
                {
                    // The swap exchanges the cells' contents, not their objects, so the dragged
                    // object is returned to its start position.
                    Exchange(selected, dragCell);
                    tr.position = onDownPosition;
                    Main.Instance.gridSetup.CheckConnections(Main.Instance.OnWin);
                }
            }

            tr.position = onDownPosition;
            tr.SetLocalZ(0);

            gridSetup.HiglightOff();

            go = null;
            Controllers.SoundController.Instance.Play("wood_click", 1, 0);
        }

        public static void Exchange(PuzzleCell selected, PuzzleCell cell)
        {
            SimplyExchange(selected, cell);
            // After the swap, the current puzzle and fixed cell indexes are stored in the save
            // before the platform persists it.
            Main.Instance.save.lastLevelPlayedCellIndexes = Main.Instance.gridSetup.GetPuzzleCellIndexes(Main.Instance.jsonLevel);
            Main.Instance.save.lastLevelFixedCellIndexes = Main.Instance.gridSetup.GetFixedCellIndexes(Main.Instance.jsonLevel);
            Controllers.Platform.Platf.Inst.SaveOnExchangeCells();
        }

        public static void SimplyExchange(PuzzleCell cellA, PuzzleCell cellB)
        {
            // Cell A's values are copied aside first; otherwise, once A takes B's values, B would
            // get its own values back.
            var side = cellA.Side;
            var shape = cellA.Shape;
            var mirrored = cellA.IsMirrored;
            var json = cellA.jsonCell;
            var bg = cellA.Bg;
            var colors = cellA.Colors;

            cellA.SetValues(cellB);

            cellB.SetValues(side, shape, mirrored, json, bg, colors);
        }

        public void OnRightMouseDown()
        {
        }
    }
}
