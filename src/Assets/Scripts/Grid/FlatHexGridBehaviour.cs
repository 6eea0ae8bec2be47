using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

namespace Assets.Scripts.Grid
{
	public partial class FlatHexGridBehaviour
	{
		public void GenerateAll()
		{
			// Generates over every point, keeping the cells whose Shape is not "None".
			Generate(null, grid.Where(point => true), limit: 555, alreadyOnBoardCells: grid.WhereCell(cell => cell.Shape != "None").ToList());
		}

		/// <summary>
		/// Hex cells do not recolour pin sprites.
		/// </summary>
		public void Paint(Dictionary<string, ShapeColor> paintedSet, int count)
		{
		}
	}
}
