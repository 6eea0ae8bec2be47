using System;
using System.Collections;
using Gamelogic;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    /// <summary>
    /// A list: setting it to a list of item fillers lays out one Prefab copy per item, Side apart
    /// down the list, and hands each copy to its filler. A new list replaces the old one.
    /// </summary>
    public abstract class AbstractItemsBinding : tk2dBinding
    {
        protected abstract float ItemWidth { get; }
        protected abstract float ItemHeight { get; }
        public abstract GameObject Prefab { get; }
        protected abstract void IncScrollableAreaLength();
        protected abstract void ResetScrollableArea();

        /// <summary>The step from one item to the next.</summary>
        protected float Side => ItemHeight;

        public override void Init()
        {
        }

        public override void Set(object value)
        {
            transform.DestroyChildrenImmediate();
            ResetScrollableArea();

            var index = 0;
            foreach (Action<GameObject> fill in (IEnumerable) value)
            {
                var item = Instantiate(Prefab);
                item.transform.SetParent(transform, false);
                item.transform.localPosition = new Vector3(0, -Side * index++, 0);
                fill(item);
                IncScrollableAreaLength();
            }
        }
    }
}
