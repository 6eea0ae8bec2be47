/*
 * Shows a string on the tk2dTextMesh of this GameObject and reads it back. A null value is shown
 * as empty text.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dTextBinding : tk2dBinding
	{
		public override void Init()
		{
			this.textMesh = GetComponent<tk2dTextMesh>();
		}

		public override void Set(object value)
		{
			// A value that is not a string throws InvalidCastException, while null passes the
			// cast.
			this.Set((string)value);
		}

		public void Set(string value)
		{
			this.textMesh.text = (value ?? string.Empty);
		}

		public override object Value()
		{
			return this.textMesh.text;
		}

		protected tk2dTextMesh textMesh;
	}
}
