/*
 * Adds to the text binding by shrinking the mesh's horizontal scale whenever the new text is
 * estimated to be wider than fixedWidthText.
 */
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
	public class tk2dTextFixedWidthBinding : tk2dTextBinding
	{
		public override void Set(object value)
		{
			base.Set(value);
			float fixedWidth = this.textMesh.GetEstimatedMeshBoundsForString(this.fixedWidthText).size.x;
			float textWidth = this.textMesh.GetEstimatedMeshBoundsForString(this.textMesh.text).size.x;
			// Example: a reference width of 100 and a text width of 150 turn scale.x 1 into 1 ×
			// 100/150 ≈ 0.67. Narrower text leaves the scale unchanged.
			if (textWidth > fixedWidth)
			{
				Vector3 scale = this.textMesh.scale;
				float scaleX = scale.x * (fixedWidth / textWidth);
				this.textMesh.scale = new Vector3(scaleX, scale.y, scale.z);
			}
		}

		public string fixedWidthText;
	}
}
