/*
 * Sets the color of the tk2dBaseSprite on this GameObject from a boxed Color, and does nothing
 * when Init found no sprite.
 */
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dSpriteColorBinding : tk2dBinding
	{
		public override void Init()
		{
			this.sprite = GetComponent<tk2dBaseSprite>();
		}

		public override void Set(object value)
		{
			this.Set((Color)value);
		}

		public void Set(Color value)
		{
			if (this.sprite != null)
			{
				this.sprite.color = value;
			}
		}

		private tk2dBaseSprite sprite;
	}
}
