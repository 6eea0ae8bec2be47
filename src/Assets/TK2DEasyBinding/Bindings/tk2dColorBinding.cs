/*
 * Applies a Color to whichever of a tk2dTextMesh and a tk2dBaseSprite sit on the same GameObject.
 * Init must run before Set so that both lookups are done.
 */
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dColorBinding : tk2dBinding
	{
		public override void Init()
		{
			this.textMesh = GetComponent<tk2dTextMesh>();
			this.sprite = GetComponent<tk2dBaseSprite>();
		}

		public override void Set(object value)
		{
			// Unboxing throws InvalidCastException unless value is a boxed Color.
			this.Set((Color)value);
		}

		public void Set(Color value)
		{
			// Either component may be absent, and a null one is skipped.
			if (this.textMesh != null)
			{
				this.textMesh.color = value;
			}
			if (this.sprite != null)
			{
				this.sprite.color = value;
			}
		}

		private tk2dTextMesh textMesh;

		private tk2dBaseSprite sprite;
	}
}
