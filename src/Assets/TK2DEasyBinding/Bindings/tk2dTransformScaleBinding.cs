/*
 * Scales this GameObject uniformly in x and y, keeps z at 1, and stores the factor in Scale for
 * Value.
 */
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dTransformScaleBinding : tk2dBinding
	{
		public void Set(float value)
		{
			gameObject.transform.localScale = new Vector3(value, value, 1f);
			this.Scale = value;
		}

		/// <summary>
		/// Nothing needs to be looked up, so Init does nothing.
		/// </summary>
		public override void Init()
		{
		}

		public override object Value()
		{
			return this.Scale;
		}

		public override void Set(object value)
		{
			// A string is parsed with float.Parse, which uses the current culture; any other value
			// must be a boxed float.
			string text = value as string;
			if (text != null)
			{
				this.Set(float.Parse(text));
			}
			else
			{
				this.Set((float)value);
			}
		}

		public float Scale;
	}
}
