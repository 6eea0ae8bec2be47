/*
 * Writes and reads the Value of the tk2dUIProgressBar on this GameObject as a float. Set(object)
 * needs a boxed float, because a boxed int or double fails to unbox.
 */
using Assets.TK2DEasyBinding.Bindings;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dProgressBarBinding : tk2dBinding
	{
		public override void Init()
		{
			this.bar = GetComponent<tk2dUIProgressBar>();
		}

		public override void Set(object value)
		{
			this.Set((float)value);
		}

		public void Set(float value)
		{
			this.bar.Value = value;
		}

		public override object Value()
		{
			return this.bar.Value;
		}

		private tk2dUIProgressBar bar;
	}
}
