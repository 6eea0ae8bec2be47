/*
 * Binds an Action to OnRelease of the tk2dUIItem on this GameObject. Every action that earlier Set
 * calls attached is removed before the new one is added.
 */
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Bindings;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dOnReleaseBinding : tk2dBinding
	{
		public override void Init()
		{
			this.tk2dUiItem = GetComponent<tk2dUIItem>();
		}

		public override void Set(object value)
		{
			this.Set((Action)value);
		}

		public void Set(Action action)
		{
			// Removing an action that is no longer subscribed leaves the event unchanged.
			this.delegates.ForEach(delegate(Action a)
			{
				this.tk2dUiItem.OnRelease -= a;
			});
			this.tk2dUiItem.OnRelease += action;
			this.delegates.Add(action);
		}

		private tk2dUIItem tk2dUiItem;

		private readonly List<Action> delegates = new List<Action>();
	}
}
