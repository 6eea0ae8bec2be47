// Stand-in for the Kender uGUI ComboBox widget, written from this project's callers: captions,
// SelectedIndex and SelectItem, which selects without raising OnSelectionChanged; a user's choice,
// which the host makes through Choose, raises it. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kender.uGUI
{
    public class ComboBoxItem
    {
        public string Caption;
    }

    public class ComboBox : MonoBehaviour
    {
        private readonly List<ComboBoxItem> items = new List<ComboBoxItem>();

        public Action<int> OnSelectionChanged;

        public ComboBoxItem[] Items => items.ToArray();

        public int SelectedIndex { get; private set; }

        public void AddItems(params object[] list)
        {
            foreach (var item in list) items.Add(new ComboBoxItem {Caption = item.ToString()});
        }

        public void SelectItem(int index) => SelectedIndex = index;

        /// <summary>The host's choice of an item, as a user's.</summary>
        public void Choose(int index)
        {
            SelectItem(index);
            OnSelectionChanged?.Invoke(index);
        }
    }
}
