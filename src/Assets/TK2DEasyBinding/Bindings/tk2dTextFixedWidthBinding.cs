using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dTextFixedWidthBinding : tk2dTextBinding
	{
		public override void Set(object value)
		{
			base.Set(value);
			// Width the reserved text would take at the current scale.
			float x = this.textMesh.GetEstimatedMeshBoundsForString(this.fixedWidthText).size.x;
			float x2 = this.textMesh.GetEstimatedMeshBoundsForString(this.textMesh.text).size.x;
			// Only ever shrinks; a shorter text leaves the earlier reduced scale in place.
			if (x2 > x)
			{
				Vector3 scale = this.textMesh.scale;
				// E.g. reserved 100, text 150, scale 1 gives 0.667.
				float x3 = scale.x * (x / x2);
				this.textMesh.scale = new Vector3(x3, scale.y, scale.z);
			}
		}

		public string fixedWidthText;
	}
}
