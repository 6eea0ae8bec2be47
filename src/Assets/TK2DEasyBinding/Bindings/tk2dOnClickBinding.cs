/*
 * Binds an Action to the OnClick event of the tk2dUIItem on this GameObject. Each Set first
 * detaches every action an earlier Set attached and then attaches the new one, so only the latest
 * stays subscribed.
 */
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Bindings;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dOnClickBinding : tk2dBinding
	{
		public override void Init()
		{
			this.tk2dUiItem = GetComponent<tk2dUIItem>();
		}

		public override void Set(object value)
		{
			this.Set((Action)value);
		}

		public override object Value()
		{
			return this.currentValue;
		}

		public void Set(Action action)
		{
			// Removing an action that is already unsubscribed leaves the event unchanged.
			this.delegates.ForEach(delegate(Action a)
			{
				this.tk2dUiItem.OnClick -= a;
			});
			this.tk2dUiItem.OnClick += action;
			this.delegates.Add(action);
			// Value returns this last action, even when it is null.
			this.currentValue = action;
		}

		private tk2dUIItem tk2dUiItem;

		private Action currentValue;

		private readonly List<Action> delegates = new List<Action>();
	}
}
