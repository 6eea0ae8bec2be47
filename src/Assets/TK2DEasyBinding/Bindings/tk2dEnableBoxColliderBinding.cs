/*
 * Turns the BoxCollider on this GameObject on or off from a bool, optionally inverted, and
 * remembers the applied state for Value.
 */
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dEnableBoxColliderBinding : tk2dBinding
	{
		public void Set(bool value)
		{
			// currentValue keeps the value after inversion. For example, with Inverted set,
			// Set(true) disables the collider and Value then returns false.
			if (this.Inverted)
			{
				value = !value;
			}
			this.component.enabled = value;
			this.currentValue = value;
		}

		public override void Init()
		{
			this.component = gameObject.GetComponent<BoxCollider>();
		}

		public override object Value()
		{
			return this.currentValue;
		}

		public override void Set(object value)
		{
			this.Set((bool)value);
		}

		private bool currentValue;

		private BoxCollider component;

		public bool Inverted;
	}
}
