/*
 * Mouse input for the level editor. A left click clears all highlights and toggles the clicked
 * cell's highlight. It then sets the shape, side, mode and mirrored controls to that cell's
 * values, re-checks connections and logs the cell. A right click rotates through Main, and move
 * and release do nothing.
 */
using System.Linq;
using Gamelogic;
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class EditorMouseHandler : AbstractHandler, IMouseHandler
    {
        public void OnMouseDown(Vector3 worldPosition)
        {
            gridSetup.HiglightOff();

            var cell = gridSetup.GetCell(worldPosition);

            cell.HighlightOn = !cell.HighlightOn;

            // The shape index is the position of the cell's shape among the parts dictionary's
            // keys, or -1 if it is not there.
            int index = gridSetup.Parts.dictionary.Keys.ToList().IndexOf(cell.Shape);

            Main.Instance.comboBox.SelectItem(index);

            // Enum.Parse throws if the cell's side string is not a member name of the grid's side
            // enum.
            Main.Instance.sideComboBox.SelectItem((int)Enum.Parse(gridSetup.SideEnumType, cell.Side));

            Main.Instance.modeComboBox.SelectItem((int)cell.Mode);

            Main.Instance.mirroredToggle.isOn = cell.IsMirrored;

            Main.Instance.gridSetup.CheckConnections(Main.Instance.OnWin);

            cell.PrintPins();

            Debug.Log(cell.Shape + ": " + cell.Side);
        }

        public void OnMouseMove(){}

        public void OnMouseUp (){}

        public void OnRightMouseDown()
        {
            Main.Instance.Rotate();
        }
    }
}
