/*
 * Builds a hexagon-shaped grid of flat triangle sprite cells centred in the screen window, then
 * toggles a cell's highlight on each left click over it. Start builds the grid and map once, and
 * Update relies on both to turn the mouse position into a grid point.
 */
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

namespace Gamelogic.Grids.Examples
{
	public class FlatTriTest : GLMonoBehaviour
	{
		#region Public properties
		public SpriteCell cellPrefab;
		public GameObject root;
		#endregion

		#region Private fields
		private FlatTriGrid<SpriteCell> grid;
		private IMap3D<FlatTriPoint> map;

		private readonly Vector2 TriDimensions = new Vector2(211, 183);
		#endregion

		#region Unity callbacks
		public void Start()
		{
			BuildGrid();
		}

		public void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				var worldPoint = (Vector2) GridBuilderUtils.ScreenToWorld(root, Input.mousePosition);
				var point = map[worldPoint];

				// Clicks outside the hexagon still map to a point, so Contains guards the indexer.
				if (grid.Contains(point)) grid[point].HighlightOn = !grid[point].HighlightOn;
			}
		}
		#endregion

		#region Private methods
		private void BuildGrid()
		{
			grid = FlatTriGrid<SpriteCell>.BeginShape().Hexagon(5).EndShape();
			// The grid must exist first, because AlignMiddleCenter centres the map on its shape.
			map = new FlatTriMap(TriDimensions)
				.WithWindow(ExampleUtils.ScreenRect)
				.AlignMiddleCenter(grid)
				.AnchorCellMiddleCenter()
				.To3DXY();

			foreach (var p in grid)
			{
				var cell = Instantiate(cellPrefab);
				var position = map[p];

				cell.transform.parent = root.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localPosition = position;

				// Doubling GetColor2 picks every second entry of ExampleUtils.Colors.
				cell.Color = ExampleUtils.Colors[p.GetColor2() * 2];
				cell.name = p.ToString();
				cell.SetAngle(180*p.I);

				grid[p] = cell;
			}
		}
		#endregion
	}
}
