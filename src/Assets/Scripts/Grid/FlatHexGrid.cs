/*
 * Models hexagonal puzzle cells with six sides. The cell behaviour rotates a cell's pin layout by
 * its side name and matches facing pins against a neighbour. The grid setup supplies the generic
 * GridSetup base with hex parts, neighbour offsets, rotation names and the opposite-side pairing.
 * CheckConnections walks every grid point, resets each cell's pin states, checks up to six
 * neighbours, and fires the callback once every cell reports connected.
 */
using System;
using System.Collections.Generic;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using DG.Tweening;
using System.Linq;
using Assets.Scripts.Grid;
using Assets.Scripts.Domain;
using Domain;

namespace Assets.Scripts.Grid {
	public class FlatHexCellBehaviour : ICellBehaviour
	{
		readonly PuzzleCell _cell;
		public FlatHexCellBehaviour(PuzzleCell cell) 
		{
			_cell = cell;
		}
		public JsonPuzzleParts Parts { get { return Singleton<Main>.Instance.HexParts; } }
		/// <summary>
		/// Rotates the original pins by the cell's side. For a mirrored cell, it then passes the
		/// rotated pins and the side's enum number to MirorLR6.
		/// </summary>
		public Pins GetPins(PuzzleCell cell)
		{
			FlatHexSide f = (FlatHexSide)Enum.Parse(typeof(FlatHexSide), cell.Side);
			Pins originalPins = GetBySide(cell);
			return cell.IsMirrored ? originalPins.MirorLR6((int)f) : originalPins;
		}
		public Pins GetBySide(PuzzleCell	 cell)
		{
			return GetBySide(cell.Side, cell.OriginalPins);
		}
		/// <summary>
		/// Each side name maps to a shift of 0 to 5 steps; for example, Left shifts by 2. A name
		/// that parses to any other enum value returns null, and Enum.Parse throws
		/// ArgumentException for a name not in FlatHexSide.
		/// </summary>
		public static Pins GetBySide(string side, Pins pins)
		{
			var rotationEnum = (FlatHexSide)Enum.Parse(typeof(FlatHexSide), side);
			switch (rotationEnum)
			{
				case FlatHexSide.Right:
					return pins;
				case FlatHexSide.Down:
					return pins.Shift(1);
				case FlatHexSide.Left:
					return pins.Shift(2);
				case FlatHexSide.Up:
					return pins.Shift(3);
				case FlatHexSide.H:
					return pins.Shift(4);
				case FlatHexSide.X:
					return pins.Shift(5);
				default:
					return null;
			}
		}

		/// <summary>
		/// Side dir of cell is compared with the opposite side (dir + 3) % 6 of the neighbour, so
		/// dir 4 faces side 1. Pin1 pairs with the neighbour's Pin2 and vice versa, and PinM pairs
		/// with PinM. States are only ever set to true, so they must be cleared before a new check.
		/// </summary>
		public void CheckNeighbour(PuzzleCell cell, int dir, PuzzleCell puzzleCell)
		{
			PinSide myPinSide = cell.Pins.sides[dir];
			PinSide pinSide = puzzleCell.Pins.sides[(dir + 3) % 6];
			if (myPinSide.Pin1 && pinSide.Pin2)
				cell.PinStates.sides[dir].Pin1 = true;

			if (myPinSide.Pin2 && pinSide.Pin1)
				cell.PinStates.sides[dir].Pin2 = true;

			if (myPinSide.PinM && pinSide.PinM)
				cell.PinStates.sides[dir].PinM = true;
		}
	}

	public partial class FlatHexGridBehaviour : GridSetup<FlatHexPoint>, IGridSetup
	{
		public int width;
		public int height;
		public int side;
		public GridForm form;

		public FlatHexGridBehaviour(IGrid<PuzzleCell, FlatHexPoint> grid, IMap3D<FlatHexPoint> map) : base(grid, map)
		{
		}
		/// <summary>
		/// The offsets are listed in side order 0 to 5 and match those in CheckConnections, so
		/// index i is the neighbour across side i.
		/// </summary>
		protected override List<FlatHexPoint> GetNeighbours(FlatHexPoint point)
		{
			var neighbour0 = point.MoveBy(new FlatHexPoint(1, 0));
			var neighbour1 = point.MoveBy(new FlatHexPoint(1, -1));
			var neighbour2 = point.MoveBy(new FlatHexPoint(0, -1));
			var neighbour3 = point.MoveBy(new FlatHexPoint(-1, 0));
			var neighbour4 = point.MoveBy(new FlatHexPoint(-1, 1));
			var neighbour5 = point.MoveBy(new FlatHexPoint(0, 1));
			return new List<FlatHexPoint>
					{neighbour0, neighbour1, neighbour2, neighbour3, neighbour4, neighbour5};
		}
		protected override int SideNumber { get { return 6; } }
		/// <summary>
		/// Twelve names: the six side names, then the same six again with a "+" suffix.
		/// </summary>
		protected override List<string> AvailableRotations
		{
			get
			{
				return new List<string>
				{
					Assets.Scripts.Side.Right.ToString(),
					Assets.Scripts.Side.Down.ToString(),
					Assets.Scripts.Side.Left.ToString(),
					FlatHexSide.Up.ToString(),
					FlatHexSide.H.ToString(),
					FlatHexSide.X.ToString(),
					Assets.Scripts.Side.Right+"+",
					Assets.Scripts.Side.Down+"+",
					Assets.Scripts.Side.Left+"+",
					Assets.Scripts.Side.Up+"+",
					FlatHexSide.H+"+",
					FlatHexSide.X+"+",
				};
			}
		}
		public override JsonPuzzleParts Parts
		{
			get { return Singleton<Main>.Instance.HexParts; }
		}

		protected override Pins GetBySide(string side, Pins pins)
		{
			return FlatHexCellBehaviour.GetBySide(side, pins);
		}

		/// <summary>
		/// For example, side 4 maps to 1, wrapping past 5.
		/// </summary>
		protected override int GetNeighbourSideNumber(int sideNumber)
		{
			//associated neighbour's side is always 3 steps further
			return (sideNumber + 3) % 6;
		}

		/// <summary>
		/// Enum.Parse throws ArgumentException when side is not a FlatHexSide name.
		/// </summary>
		protected override Pins MirrorBySide(Pins pins, string side)
		{
			FlatHexSide f = (FlatHexSide) Enum.Parse(typeof(FlatHexSide), side);
			return pins.MirorLR6((int)f);
		}
		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public int FormSide { get { return side; } }
		public GridForm Form { get { return form; } }
		public GridShape GridShape { get { return GridShape.Hexagon; }}

		public Type SideEnumType { get { return typeof(FlatHexSide); } }

		/// <summary>
		/// Each cell is reset before its neighbours are tested, so stale matches from an earlier
		/// check are dropped. Neighbours off the grid are skipped, which leaves those sides
		/// unmatched. The callback runs only when IsAllConnected holds after the full pass, and the
		/// return value reports the same outcome.
		/// </summary>
		public bool CheckConnections(Action callback)
		{
			//checking
			foreach (var point in grid)
			{
				//cell
				PuzzleCell cell = grid[point];
				cell.IsConnected = false;
				cell.PinStates.Clear();
				//neighbours
				var point0 = point.MoveBy(new FlatHexPoint(1, 0));
				var point1 = point.MoveBy(new FlatHexPoint(1, -1));
				var point2 = point.MoveBy(new FlatHexPoint(0, -1));
				var point3 = point.MoveBy(new FlatHexPoint(-1, 0));
				var point4 = point.MoveBy(new FlatHexPoint(-1, 1));
				var point5 = point.MoveBy(new FlatHexPoint(0, 1));
				if (grid.Contains(point0))
					cell.CheckNeighbour(0, grid[point0]);

				if (grid.Contains(point1))
					cell.CheckNeighbour(1, grid[point1]);

				if (grid.Contains(point2))
					cell.CheckNeighbour(2, grid[point2]);

				if (grid.Contains(point3))
					cell.CheckNeighbour(3, grid[point3]);

				if (grid.Contains(point4))
					cell.CheckNeighbour(4, grid[point4]);

				if (grid.Contains(point5))
					cell.CheckNeighbour(5, grid[point5]);
				if (cell.IsPinsConnected())
					cell.IsConnected = true;
			}

			if (IsAllConnected)
			{
				callback();
				return true;
			}
			return false;
		}
        public override IGridSetup BuildGrid(GameObject root)
        {
            // Builds and returns a new hex grid setup under root at 0.8 of this setup's scale, not
            // this instance.
            return Views.CreateFlatHexGrid(root, 5, 1, 1, scale * 0.8f, false);
        }
        #region Only in Generator
        public void CheckColorsInEditor ()
        {
	        
        }
        #endregion
        #region Only in Constructor
        public void OpenColorPaleteInEditor()
        {
	        
        }

        public void CloseColorPaleteInEditor()
        {
        }
        #endregion
    }
}
