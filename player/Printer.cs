/*
 * Writes a text picture of the running scene to a TextWriter. It prints one line per binding that
 * the scene search finds, then the unbound buttons, then the editor panel's state in editor mode,
 * then the cells of the board or of the parts picker. Lists are expanded item by item. Cells come
 * from ShownCells, which Session also uses to aim the pointer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Grid;
using Assets.TK2DEasyBinding.Bindings;
using Kender.uGUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>Prints what the screen would show: the shown views with their texts, and the board.</summary>
    public static class Printer
    {
        public static void Screen(TextWriter o)
        {
            o.WriteLine("-- screen");
            foreach (var binding in Object.FindObjectsOfType<tk2dBinding>())
            {
                // A view's visibility binding, such as TitleView.IsVisible, prints the header
                // [TitleView]; it is tested before the general visibility case. Any binding not
                // matched below, such as a click binding, prints as a button.
                if (binding.Path.EndsWith(".IsVisible")) o.WriteLine("[" + binding.Path.Split('.')[0] + "]");
                else if (binding is tk2dTextBinding) o.WriteLine("  " + binding.Path + ": " + binding.Value());
                else if (binding is tk2dVisibilityBinding) o.WriteLine("  " + binding.Path + ": " + binding.Value());
                else if (binding is AbstractItemsBinding) Items(o, binding);
                else if (binding.GetComponent<Button>() == null || binding.GetComponent<Button>().interactable) o.WriteLine("  " + binding.Path + " (button)");
                else o.WriteLine("  " + binding.Path + " (button, disabled)");
            }
            // Buttons with no binding, other than list items, print as Parent/Name, for example
            // ShopView/Skip, which is the form Session.Click also accepts.
            foreach (var button in Object.FindObjectsOfType<Button>().Where(b => b.GetComponent<tk2dBinding>() == null && b.transform.parent.GetComponent<AbstractItemsBinding>() == null))
                o.WriteLine("  " + button.transform.parent.name + "/" + button.name + " (button)");
            if (Main.Instance.IsEditorMode) Editor(o);
            var cells = ShownCells().ToList();
            if (cells.Count > 0) o.WriteLine(Main.Instance.root.activeInHierarchy ? "board:" : "parts:");
            // The parts picker lays its parts out first; the empty cells after them are left out.
            var shown = Main.Instance.root.activeInHierarchy ? cells.Count : cells.FindLastIndex(c => c.Shape != "None") + 1;
            // When every picker cell is None, FindLastIndex gives -1 and shown is 0, so Math.Max
            // still prints the first cell.
            foreach (var cell in cells.Take(Math.Max(shown, 1))) o.WriteLine("  " + Describe(cell));
        }

        /// <summary>
        /// Numbers the items from 1 in child order, as Session.Item counts them, and joins each
        /// item's texts with spaces.
        /// </summary>
        private static void Items(TextWriter o, tk2dBinding list)
        {
            o.WriteLine("  " + list.Path + ":");
            for (var i = 0; i < list.transform.childCount; i++)
            {
                var item = list.transform.GetChild(i);
                var texts = item.GetComponentsInChildren<Text>().Select(t => t.text);
                // The mark counts only when the Completed child is itself active, whatever its
                // parents are.
                var done = item.Find("Completed") != null && item.Find("Completed").gameObject.activeSelf ? " (completed)" : "";
                o.WriteLine("    " + (i + 1) + ". " + string.Join(" ", texts) + done);
            }
        }

        private static void Editor(TextWriter o)
        {
            var main = Main.Instance;
            o.WriteLine("editor: " + main.levelText.text + ", number " + main.numberInputField.text
                        + ", save " + (main.saveButton.interactable ? "enabled" : "disabled") + ", mirrored " + (main.mirroredToggle.isOn ? "on" : "off"));
            foreach (var combo in Object.FindObjectsOfType<ComboBox>())
                o.WriteLine("  " + combo.name + ": " + (combo.SelectedIndex >= 0 && combo.SelectedIndex < combo.Items.Length ? combo.Items[combo.SelectedIndex].Caption : "-"));
            foreach (var dropdown in Object.FindObjectsOfType<Dropdown>())
                o.WriteLine("  " + dropdown.name + ": " + dropdown.options[dropdown.value].text);
        }

        /// <summary>The cells of the shown board, or of the shown parts picker.</summary>
        public static IEnumerable<PuzzleCell> ShownCells()
        {
            // Prefers the ConstructorGrid's setup when it has one, else the board's setup while
            // root is active in the hierarchy, else no cells.
            var constructor = Object.FindObjectOfType<ConstructorGrid>();
            var setup = constructor != null && constructor.gridSetup != null ? constructor.gridSetup : Main.Instance.root != null && Main.Instance.root.activeInHierarchy ? Main.Instance.gridSetup : null;
            return setup == null ? Enumerable.Empty<PuzzleCell>() : setup.GetCells();
        }

        /// <summary>
        /// Name, shape, side and mode, then one word for each flag that is set.
        /// </summary>
        private static string Describe(PuzzleCell cell) =>
            cell.name + " " + cell.Shape + " " + cell.Side + " " + cell.Mode
            + (cell.IsMirrored ? " mirrored" : "") + (cell.IsConnected ? " connected" : "") + (cell.HighlightOn ? " highlighted" : "");
    }
}
