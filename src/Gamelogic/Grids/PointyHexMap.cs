using UnityEngine;

namespace Gamelogic.Grids
{
	public class PointyHexMap : AbstractMap<PointyHexPoint>
	{
		private readonly float hexHeight;

		public PointyHexMap(Vector2 cellDimensions) : base(cellDimensions)
		{
			// Pointy hex rows sit three quarters of a cell height apart, so a height of 2 gives
			// 1.5.
			hexHeight = (3f / 2f) * cellDimensions.y / 2f;
		}

		public override Vector2 GridToWorld(PointyHexPoint point)
		{
			// Each row shifts right by half a cell width, so (0, 2) lands one full width right of
			// (0, 0).
			var x = (point.X + point.Y / 2.0f) * cellDimensions.x;
			var y = point.Y * hexHeight;
			return new Vector2(x, y);
		}

		public override PointyHexPoint RawWorldToGrid(Vector2 point)
		{
			//conversion to 'flat' coordinates
			var scaledHexHeight = hexHeight / 1.5f;
			var fHexY = point.y / scaledHexHeight;
			var fHexX = point.x / cellDimensions.x;

			//this tells us continuous coordinate relative to the position
			//on the x and w axes.
			//we need to adjust for this factor, which are more integer values
			var rawXF = -fHexX + fHexY;
			var rawWF = fHexX + fHexY;
			var rawYF = -2.0f * fHexX;

			var rawX = Mathf.FloorToInt(rawXF);
			var rawW = Mathf.FloorToInt(rawWF);
			var rawY = Mathf.FloorToInt(rawYF);

			var x = Mathf.FloorToInt((rawX + rawY + 2) / 3.0f);
			var w = Mathf.FloorToInt((rawW - rawY + 1) / 3.0f);
			var y = x + w;

			return new PointyHexPoint(-x, y);
		}
	}
}
