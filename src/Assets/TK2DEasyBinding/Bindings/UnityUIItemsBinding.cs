/*
 * Adapts the items binding to Unity UI. It hands the base class a prefab and fixed item
 * dimensions. When the base class calls the grow and reset hooks, it changes the height of a
 * scroll content RectTransform.
 */
using UnityEngine;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Extensions;

namespace Assets.TK2DEasyBinding.Bindings
{
    public class UnityUIItemsBinding: AbstractItemsBinding
    {

        public GameObject PrefabItem;
        public RectTransform ScrollableArea;

        #region implemented abstract members of AbstractItemsBinding

        /// <summary>
        /// These sizes are fixed constants and are not read from the prefab, so resizing the prefab
        /// does not change them.
        /// </summary>
        protected override float ItemWidth {
            get {
                return 600;
            }
        }

        protected override float ItemHeight {
            get {
                return 200;
            }
        }

        public override GameObject Prefab
        {
            get
            {
                return PrefabItem.gameObject;
            }
        }

        /// <summary>
        /// Adds Side to the height only and keeps the width, so a height of 400 with Side 200
        /// becomes 600. Nothing happens while ScrollableArea is unset.
        /// </summary>
        protected override void IncScrollableAreaLength()
        {
            if (ScrollableArea != null)
            {
                Vector2 currentSize = ScrollableArea.sizeDelta;
                currentSize.y += Side;
                ScrollableArea.sizeDelta = currentSize;
            }
        }

        /// <summary>
        /// Sets only the height to zero and keeps the width.
        /// </summary>
        protected override void ResetScrollableArea()
        {
            if (ScrollableArea != null)
            {
                Vector2 currentSize = ScrollableArea.sizeDelta;
                currentSize.y = 0;
                ScrollableArea.sizeDelta = currentSize;
            }
        }
        #endregion
    }
}
