/*
 * Base for Unity components that push a single value into a tk2d element on their GameObject.
 * SetAll applies a value to this binding first, and then to every binding registered through Add,
 * in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public abstract class tk2dBinding : MonoBehaviour
	{
		public string Path;

		/// <summary>
		/// Subclasses that track their current value override this; the base version returns null.
		/// </summary>
		public virtual object Value ()
		{
			return null;
		}

		public abstract void Init();

		public void SetAll(object value)
		{
			this.Set(value);
			this.list.ForEach(delegate(tk2dBinding binding)
			{
				binding.Set(value);
			});
		}

		public abstract void Set(object value);

		public void Add(tk2dBinding tk2DBinding)
		{
			this.list.Add(tk2DBinding);
		}

		private readonly List<tk2dBinding> list = new List<tk2dBinding>();
	}
}
