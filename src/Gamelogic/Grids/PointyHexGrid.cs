/*
 * Stores cells of a pointy hex grid in an array whose indices equal the hex coordinates, so the
 * array mapping is the identity. Every constructor chains down to the base class with a membership
 * predicate, a pair of point transforms and a set of neighbor directions. The static shape
 * factories build their grids through the shape operation from BeginShape and finish with
 * EndShape. The wrapped factories pair one of those shapes with a point wrapper. Vertex and edge
 * grids are sized from the vertices or edges of all cells, and they keep a point only if it
 * touches a cell of this grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic.Grids
{
	[System.Serializable]
	public class PointyHexGrid<TCell> : AbstractUniformGrid<TCell, PointyHexPoint>, IEvenGrid<TCell, PointyHexPoint, PointyHexPoint>, ISupportsVertexGrid<FlatTriPoint>, ISupportsEdgeGrid<PointyRhombPoint>
	{
		/// <summary>
		/// Walking k steps in each of these directions in this order, starting from the south-west
		/// corner, traces the whole ring of radius k.
		/// </summary>
		private static readonly PointyHexPoint[] SpiralIteratorDirections =
		{
			PointyHexPoint.East, PointyHexPoint.NorthEast, PointyHexPoint.NorthWest, PointyHexPoint.West, PointyHexPoint.SouthWest, PointyHexPoint.SouthEast
		};

		/// <summary>
		/// Membership defaults to the width by height array rectangle, with identity transforms.
		/// </summary>
		public PointyHexGrid(int width, int height) : this(width, height, x => DefaultContains(x, width, height))
		{
		}

		public PointyHexGrid(int width, int height, Func<PointyHexPoint, bool> isInside) : this(width, height, isInside, x => x, x => x)
		{
		}

		/// <summary>
		/// Grid points are moved by the offset, and the inverse transform moves them back.
		/// </summary>
		public PointyHexGrid(int width, int height, Func<PointyHexPoint, bool> isInside, PointyHexPoint offset)
			: this(width, height, isInside,
				x => x.MoveBy(offset), x => x.MoveBackBy(offset),
				PointyHexPoint.MainDirections)
		{
		}

		public PointyHexGrid(int width, int height, Func<PointyHexPoint, bool> isInside, Func<PointyHexPoint, PointyHexPoint> gridPointTransform, Func<PointyHexPoint, PointyHexPoint> inverseGridPointTransform)
			: this(width, height, isInside, gridPointTransform, inverseGridPointTransform, PointyHexPoint.MainDirections)
		{
		}

		public PointyHexGrid(int width, int height, Func<PointyHexPoint, bool> isInside, Func<PointyHexPoint, PointyHexPoint> gridPointTransform, Func<PointyHexPoint, PointyHexPoint> inverseGridPointTransform, IEnumerable<PointyHexPoint> neighborDirections)
			: base(width, height, isInside, gridPointTransform, inverseGridPointTransform, neighborDirections)
		{
		}

		protected override PointyHexPoint PointFromArrayPoint(int aX, int aY) => GridPointFromArrayPoint(new ArrayPoint(aX, aY));

		protected override ArrayPoint ArrayPointFromPoint(int hX, int hY) => ArrayPointFromPoint(new PointyHexPoint(hX, hY));

		protected override ArrayPoint ArrayPointFromPoint(PointyHexPoint hexPoint) => ArrayPointFromGridPoint(hexPoint);

		/// <summary>
		/// Identity mapping: hex (3,-1) becomes array (3,-1), which DefaultContains then rejects
		/// because of its negative y.
		/// </summary>
		public static PointyHexPoint GridPointFromArrayPoint(ArrayPoint point) => new PointyHexPoint(point.X, point.Y);

		public static ArrayPoint ArrayPointFromGridPoint(PointyHexPoint point) => new ArrayPoint(point.X, point.Y);

		public IEnumerable<PointyHexPoint> GetPrincipleNeighborDirections() => NeighborDirections.TakeHalf();

		public static WrappedGrid<TCell, PointyHexPoint> HorizontallyWrappedRectangle(int width, int height)
		{
			// The wrapper gets only the width, so only x wraps and y is left as it is.
			var rect = Rectangle(width, height);
			var wrapper = new PointyHexHorizontalRectangleWrapper(width);
			return new WrappedGrid<TCell, PointyHexPoint>(rect, wrapper);
		}

		/// <summary>
		/// On an offset grid, the origin is the transformed zero, not (0,0).
		/// </summary>
		protected override PointyHexPoint GridOrigin => PointTransform(PointyHexPoint.Zero);

		/// <summary>
		/// Only structural parameters are passed, so the new grid has the same shape and directions
		/// but a different cell type.
		/// </summary>
		public override IGrid<TNewCellType, PointyHexPoint> CloneStructure<TNewCellType>() =>
			new PointyHexGrid<TNewCellType>(width, height, contains, PointTransform, InversePointTransform, NeighborDirections);

		public static PointyHexOp<TCell> BeginShape() => new PointyHexOp<TCell>();

		public override string ToString() => this.ListToString();

		/// <summary>
		/// The points are enumerated twice, by First and then by foreach, and an empty sequence
		/// makes First throw. For example, the points (-1,2) and (3,0) give offset (-1,0) and
		/// dimensions (5,3).
		/// </summary>
		public static IntRect CalculateStorage(IEnumerable<PointyHexPoint> points)
		{
			var firstPoint = points.First();

			var arrayPoint = ArrayPointFromGridPoint(firstPoint.BasePoint);
			var minX = arrayPoint.X;
			var maxX = arrayPoint.X;
			var minY = arrayPoint.Y;
			var maxY = arrayPoint.Y;

			foreach (var point in points)
			{
				arrayPoint = ArrayPointFromGridPoint(point.BasePoint);
				minX = Mathf.Min(minX, arrayPoint.X);
				maxX = Mathf.Max(maxX, arrayPoint.X);
				minY = Mathf.Min(minY, arrayPoint.Y);
				maxY = Mathf.Max(maxY, arrayPoint.Y);
			}

			// Each dimension adds one because the bounds are inclusive.
			return new IntRect(new ArrayPoint(minX, minY), new ArrayPoint(maxX - minX + 1, maxY - minY + 1));
		}
		
		[Experimental]
		public IEnumerable<PointyHexPoint> GetSpiralIterator(int ringCount) => GetSpiralIterator(PointyHexPoint.Zero, ringCount);

		[Experimental]
		public IEnumerable<PointyHexPoint> GetSpiralIterator(PointyHexPoint origin, int ringCount)
		{
			var p = origin;
			yield return p;

			for (var k = 1; k < ringCount; k++)
			{
				//Start k steps to the south-west and for each of the six directions 
				//do k steps.
				p = origin;
				// Index 4 is SouthWest, the starting corner of ring k.
				p += SpiralIteratorDirections[4] * k;
				for (var i = 0; i < 6; i++)
				{
					for (var j = 0; j < k; j++)
					{
						if (Contains(p))
						{
							yield return p;
						}

						p += SpiralIteratorDirections[i];
					}
				}
			}
		}

		public static WrappedGrid<TCell, PointyHexPoint> WrappedHexagon(int side)
		{
			var rect = Hexagon(side);
			var wrapper = new PointyHexHexagonWrapper(side);
			return new WrappedGrid<TCell, PointyHexPoint>(rect, wrapper);
		}

		public static PointyHexGrid<TCell> Rectangle(int width, int height) => BeginShape().Rectangle(width, height).EndShape();

		public static PointyHexGrid<TCell> Hexagon(int side) => BeginShape().Hexagon(side).EndShape();
		
		public static PointyHexGrid<TCell> Hexagon(PointyHexPoint centre, int side) => BeginShape().Hexagon(centre, side).EndShape();

		public static PointyHexGrid<TCell> Parallelogram(int width, int height) => BeginShape().Parallelogram(width, height).EndShape();

		public static PointyHexGrid<TCell> UpTriangle(int side) => BeginShape().UpTriangle(side).EndShape();

		public static PointyHexGrid<TCell> DownTriangle(int side) => BeginShape().DownTriangle(side).EndShape();

		public static PointyHexGrid<TCell> Diamond(int side) => BeginShape().Diamond(side).EndShape();

		public static PointyHexGrid<TCell> ThinRectangle(int width, int height) => BeginShape().ThinRectangle(width, height).EndShape();

		public static PointyHexGrid<TCell> FatRectangle(int width, int height) => BeginShape().FatRectangle(width, height).EndShape();

		public static PointyHexGrid<TCell> Default(int width, int height) => BeginShape().Default(width, height).EndShape();

		public static PointyHexGrid<TCell> Single() => BeginShape().Single().EndShape();

		/// <summary>
		/// The test uses half-open ranges. With width 3 and height 2, (2,1) is inside and (3,1) is
		/// not.
		/// </summary>
		public static bool DefaultContains(PointyHexPoint point, int width, int height)
		{
			var arrayPoint = ArrayPointFromGridPoint(point);
			return arrayPoint.X >= 0 && arrayPoint.X < width && arrayPoint.Y >= 0 && arrayPoint.Y < height;
		}

		public static WrappedGrid<TCell, PointyHexPoint> WrappedParallelogram(int width, int height)
		{
			var rect = Parallelogram(width, height);
			// Both x and y wrap.
			var wrapper = new PointyHexParallelogramWrapper(width, height);
			return new WrappedGrid<TCell, PointyHexPoint>(rect, wrapper);
		}

		public static WrappedGrid<TCell, PointyHexPoint> HorizontallyWrappedParallelogram(int width, int height)
		{
			var rect = Parallelogram(width, height);
			// Only x wraps.
			var wrapper = new PointyHexHorizontalWrapper(width);
			return new WrappedGrid<TCell, PointyHexPoint>(rect, wrapper);
		}

		public static WrappedGrid<TCell, PointyHexPoint> VerticallyWrappedParallelogram(int width, int height)
		{
			var rect = Parallelogram(width, height);
			// Only y wraps.
			var wrapper = new PointyHexVerticalWrapper(height);
			return new WrappedGrid<TCell, PointyHexPoint>(rect, wrapper);
		}

		/// <summary>
		/// A vertex belongs to the vertex grid if any face around it is a cell of this grid.
		/// Vertices on the boundary are therefore included.
		/// </summary>
		private bool IsInsideVertexGrid(FlatTriPoint vertexPoint)
		{
			var neighbors = ((IVertex<PointyHexPoint>)vertexPoint).GetVertexFaces();
			return neighbors.Any(Contains);
		}

		private bool IsInsideEdgeGrid(PointyRhombPoint edgePoint)
		{
			var neighbors = ((IEdge<PointyHexPoint>)edgePoint).GetEdgeFaces();
			return neighbors.Any(Contains);
		}

		//Convert methods
		public IGrid<TNewCell, FlatTriPoint> MakeVertexGrid<TNewCell>()
		{
			// Vertices shared by several cells repeat here, which does no harm because the
			// sequence is used only to compute bounds. The membership test adds the offset to each
			// point before checking the faces around it.
			var vertices = this.SelectMany(x => x.GetVertices());
			var rect = FlatTriGrid<TNewCell>.CalculateStorage(vertices);
			var offset = FlatTriGrid<TNewCell>.GridPointFromArrayPoint(rect.offset);
			
			return new FlatTriGrid<TNewCell>(rect.dimensions.X, rect.dimensions.Y, x => IsInsideVertexGrid(x + offset), offset);
		}

		public IGrid<TNewCell, PointyRhombPoint> MakeEdgeGrid<TNewCell>()
		{
			var vertices = this.SelectMany(x => x.GetEdges());
			var rect = PointyRhombGrid<TNewCell>.CalculateStorage(vertices);
			var offset = PointyRhombGrid<TNewCell>.GridPointFromArrayPoint(rect.offset);
			
			// Storage is two larger than the computed bounds in each dimension. Membership is
			// still decided by IsInsideEdgeGrid on the offset point.
			return new PointyRhombGrid<TNewCell>(rect.dimensions.X + 2, rect.dimensions.Y + 2,
				 x => IsInsideEdgeGrid(x + offset), offset);
		}
	}

	[Experimental]
	public class PointyHexHorizontalRectangleWrapper : IPointWrapper<PointyHexPoint>
	{
		private readonly int width;

		public PointyHexHorizontalRectangleWrapper(int width)
		{
			this.width = width;
		}

		public PointyHexPoint Wrap(PointyHexPoint point)
		{
			// Shifting x by y/2 turns the point into rectangle column space, where x can wrap
			// modulo width, and the shift is then undone. For example, with width 5, (6,3) gives
			// Div(3,2)=1, then (6+1) mod 5 = 2, and 2-1 = 1, so the result is (1,3).
			var newX = GLMathf.Mod(point.X + GLMathf.Div(point.Y, 2), width) - GLMathf.Div(point.Y, 2);
			return new PointyHexPoint(newX, point.Y);
		}
	}
}
