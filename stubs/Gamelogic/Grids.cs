// Stand-in for the Gamelogic Grids library, written from this project's callers (not the library itself).
// Grids: a cell for each point of a shape, one fixed enumeration order (the game saves boards as
// flat lists in it), and the shape builders the game and PointyHexGrid call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
    public interface IGrid<TCell, TPoint> : IEnumerable<TPoint>
    {
        TCell this[TPoint point] { get; set; }
        int Width { get; }
        int Height { get; }
        bool Contains(TPoint point);
    }

    public interface IEvenGrid<TCell, TPoint, TBasePoint>
    {
    }

    public interface ISupportsVertexGrid<TVertexPoint>
    {
    }

    public interface ISupportsEdgeGrid<TEdgePoint>
    {
    }

    /// <summary>
    /// Cells in a width x height array. A stored point q has the slot ArrayPointFromPoint(q.X, q.Y)
    /// and is in the grid when that slot is in the array and contains(q) holds; the grid shows q
    /// as PointTransform(q). Enumeration walks the array by rows (y, then x).
    /// </summary>
    public abstract class AbstractUniformGrid<TCell, TPoint> : IGrid<TCell, TPoint> where TPoint : IGridPoint<TPoint>
    {
        protected readonly int width;
        protected readonly int height;
        protected readonly Func<TPoint, bool> contains;
        private readonly TCell[,] cells;

        protected AbstractUniformGrid(int width, int height, Func<TPoint, bool> isInside, Func<TPoint, TPoint> gridPointTransform, Func<TPoint, TPoint> inverseGridPointTransform, IEnumerable<TPoint> neighborDirections)
        {
            this.width = width;
            this.height = height;
            contains = isInside;
            PointTransform = gridPointTransform;
            InversePointTransform = inverseGridPointTransform;
            NeighborDirections = neighborDirections;
            cells = new TCell[width, height];
        }

        protected Func<TPoint, TPoint> PointTransform { get; }
        protected Func<TPoint, TPoint> InversePointTransform { get; }
        protected IEnumerable<TPoint> NeighborDirections { get; }
        protected abstract TPoint GridOrigin { get; }

        public int Width => width;
        public int Height => height;

        public TCell this[TPoint point]
        {
            get
            {
                var slot = Slot(point);
                return cells[slot.X, slot.Y];
            }
            set
            {
                var slot = Slot(point);
                cells[slot.X, slot.Y] = value;
            }
        }

        public bool Contains(TPoint point)
        {
            var stored = InversePointTransform(point);
            var slot = ArrayPointFromPoint(stored.X, stored.Y);
            return slot.X >= 0 && slot.X < width && slot.Y >= 0 && slot.Y < height && contains(stored);
        }

        private ArrayPoint Slot(TPoint point)
        {
            if (!Contains(point))
            {
                throw new ArgumentOutOfRangeException(nameof(point), point + " is not in the grid");
            }
            var stored = InversePointTransform(point);
            return ArrayPointFromPoint(stored.X, stored.Y);
        }

        public IEnumerator<TPoint> GetEnumerator()
        {
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var stored = PointFromArrayPoint(x, y);
                    if (contains(stored))
                    {
                        yield return PointTransform(stored);
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public abstract IGrid<TNewCellType, TPoint> CloneStructure<TNewCellType>();

        protected abstract TPoint PointFromArrayPoint(int aX, int aY);

        protected abstract ArrayPoint ArrayPointFromPoint(int hX, int hY);

        protected abstract ArrayPoint ArrayPointFromPoint(TPoint point);
    }

    /// <summary>
    /// A grid of a fixed set of points, enumerated in the order given, with the cells stored by
    /// point. Width and Height are those of the points' bounding box.
    /// </summary>
    public abstract class ShapeGrid<TCell, TPoint> : IGrid<TCell, TPoint> where TPoint : IGridPoint<TPoint>
    {
        private readonly List<TPoint> points;
        private readonly Dictionary<TPoint, TCell> cells = new Dictionary<TPoint, TCell>();

        protected ShapeGrid(IEnumerable<TPoint> points)
        {
            this.points = points.ToList();
            foreach (var point in this.points)
            {
                cells.Add(point, default);
            }
            if (this.points.Count > 0)
            {
                var bounds = Bounds(this.points);
                Width = bounds.dimensions.X;
                Height = bounds.dimensions.Y;
            }
        }

        public int Width { get; }
        public int Height { get; }

        public TCell this[TPoint point]
        {
            get { return cells[point]; }
            set
            {
                if (!Contains(point))
                {
                    throw new ArgumentOutOfRangeException(nameof(point), point + " is not in the grid");
                }
                cells[point] = value;
            }
        }

        public bool Contains(TPoint point) => cells.ContainsKey(point);

        public IEnumerator<TPoint> GetEnumerator() => points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Offset is the lowest X and Y, dimensions the inclusive extent.</summary>
        protected static IntRect Bounds(IEnumerable<TPoint> points)
        {
            var list = points.ToList();
            int minX = list.Min(p => p.X), maxX = list.Max(p => p.X), minY = list.Min(p => p.Y), maxY = list.Max(p => p.Y);
            return new IntRect(new ArrayPoint(minX, minY), new ArrayPoint(maxX - minX + 1, maxY - minY + 1));
        }
    }

    /// <summary>Columns x in [0, width), rows y in [0, height); enumerated by rows.</summary>
    public class RectGrid<TCell> : ShapeGrid<TCell, RectPoint>
    {
        public RectGrid(int width, int height)
            : base(from y in Enumerable.Range(0, height) from x in Enumerable.Range(0, width) select new RectPoint(x, y))
        {
        }
    }

    /// <summary>Flat-topped hexes (see FlatHexMap), enumerated by y, then x.</summary>
    public class FlatHexGrid<TCell> : ShapeGrid<TCell, FlatHexPoint>
    {
        private FlatHexGrid(IEnumerable<FlatHexPoint> points) : base(points)
        {
        }

        /// <summary>Side cells along each edge: Hexagon(1) is one cell, Hexagon(3) nineteen.</summary>
        public static FlatHexGrid<TCell> Hexagon(int side)
        {
            var r = side - 1;
            return new FlatHexGrid<TCell>(
                from y in Enumerable.Range(-r, 2 * r + 1)
                from x in Enumerable.Range(-r, 2 * r + 1)
                where Math.Abs(x + y) <= r
                select new FlatHexPoint(x, y));
        }

        /// <summary>
        /// Columns x in [0, width) of height cells, column x starting at y = -(x div 2) so that
        /// the columns zig-zag half a cell and the box stays level.
        /// </summary>
        public static FlatHexGrid<TCell> Rectangle(int width, int height)
        {
            var lowest = -GLMathf.Div(width - 1, 2);
            return new FlatHexGrid<TCell>(
                from y in Enumerable.Range(lowest, height - lowest)
                from x in Enumerable.Range(0, width)
                where y >= -GLMathf.Div(x, 2) && y < height - GLMathf.Div(x, 2)
                select new FlatHexPoint(x, y));
        }
    }

    /// <summary>Triangles (see FlatTriMap), enumerated by y, then x, then I.</summary>
    public class FlatTriGrid<TCell> : ShapeGrid<TCell, FlatTriPoint>
    {
        /// <summary>The points (x, y, i) with x in [0, width), y in [0, height) that isInside accepts, moved by offset.</summary>
        public FlatTriGrid(int width, int height, Func<FlatTriPoint, bool> isInside, FlatTriPoint offset)
            : base(from y in Enumerable.Range(0, height)
                from x in Enumerable.Range(0, width)
                from i in Enumerable.Range(0, 2)
                let stored = new FlatTriPoint(x, y, i)
                where isInside(stored)
                select stored + offset)
        {
        }

        public static FlatTriOp<TCell> BeginShape() => new FlatTriOp<TCell>();

        public static IntRect CalculateStorage(IEnumerable<FlatTriPoint> points) => Bounds(points);

        public static FlatTriPoint GridPointFromArrayPoint(ArrayPoint point) => new FlatTriPoint(point.X, point.Y, 0);
    }

    public class FlatTriOp<TCell>
    {
        private readonly HashSet<FlatTriPoint> points = new HashSet<FlatTriPoint>();

        /// <summary>
        /// The triangles whose three corners are all within side steps of the origin corner,
        /// 6 side² of them. The corners of triangle (x, y, i) sit on the same lattice as the hexes
        /// round vertex (x, y, i), so GetVertexFaces names them.
        /// </summary>
        public FlatTriOp<TCell> Hexagon(int side)
        {
            points.UnionWith(
                from y in Enumerable.Range(-side - 1, 2 * side + 2)
                from x in Enumerable.Range(-side - 1, 2 * side + 2)
                from i in Enumerable.Range(0, 2)
                let point = new FlatTriPoint(x, y, i)
                where point.GetVertexFaces().All(c => Math.Max(Math.Abs(c.X), Math.Max(Math.Abs(c.Y), Math.Abs(c.X + c.Y))) <= side)
                select point);
            return this;
        }

        /// <summary>Rows y in [0, height) of width up and width down triangles, row y starting at x = -(y div 2).</summary>
        public FlatTriOp<TCell> Rectangle(int width, int height)
        {
            points.UnionWith(
                from y in Enumerable.Range(0, height)
                from x in Enumerable.Range(-GLMathf.Div(y, 2), width)
                from i in Enumerable.Range(0, 2)
                select new FlatTriPoint(x, y, i));
            return this;
        }

        public FlatTriGrid<TCell> EndShape()
        {
            var storage = FlatTriGrid<TCell>.CalculateStorage(points);
            var offset = FlatTriGrid<TCell>.GridPointFromArrayPoint(storage.offset);
            return new FlatTriGrid<TCell>(storage.dimensions.X, storage.dimensions.Y, stored => points.Contains(stored + offset), offset);
        }
    }

    /// <summary>The sides of pointy hexes, enumerated by y, then x, then I.</summary>
    public class PointyRhombGrid<TCell> : ShapeGrid<TCell, PointyRhombPoint>
    {
        /// <summary>The points (x, y, i) with x in [0, width), y in [0, height) that isInside accepts, moved by offset.</summary>
        public PointyRhombGrid(int width, int height, Func<PointyRhombPoint, bool> isInside, PointyRhombPoint offset)
            : base(from y in Enumerable.Range(0, height)
                from x in Enumerable.Range(0, width)
                from i in Enumerable.Range(0, 3)
                let stored = new PointyRhombPoint(x, y, i)
                where isInside(stored)
                select stored + offset)
        {
        }

        public static IntRect CalculateStorage(IEnumerable<PointyRhombPoint> points) => Bounds(points);

        public static PointyRhombPoint GridPointFromArrayPoint(ArrayPoint point) => new PointyRhombPoint(point.X, point.Y, 0);
    }

    /// <summary>
    /// Shapes of pointy hexes. Row y is drawn y/2 cells to the right (see PointyHexMap), so the
    /// rectangles start row y at x = -(y div 2) to keep their sides upright.
    /// </summary>
    public class PointyHexOp<TCell>
    {
        private readonly HashSet<PointyHexPoint> points = new HashSet<PointyHexPoint>();

        /// <summary>Rows of width cells, the odd ones half a cell to the right.</summary>
        public PointyHexOp<TCell> Rectangle(int width, int height) => Rows(height, y => 0, y => width);

        /// <summary>As Rectangle, but the odd rows have one cell fewer, staying inside the even ones.</summary>
        public PointyHexOp<TCell> ThinRectangle(int width, int height) => Rows(height, y => 0, y => width - y % 2);

        /// <summary>As Rectangle, but the odd rows have one cell more, overhanging the even ones on both sides.</summary>
        public PointyHexOp<TCell> FatRectangle(int width, int height) => Rows(height, y => -(y % 2), y => width);

        /// <summary>x in [0, width), y in [0, height).</summary>
        public PointyHexOp<TCell> Parallelogram(int width, int height) =>
            Add(from y in Enumerable.Range(0, height) from x in Enumerable.Range(0, width) select new PointyHexPoint(x, y));

        /// <summary>The shape of PointyHexGrid's own (width, height) constructor: a parallelogram.</summary>
        public PointyHexOp<TCell> Default(int width, int height) => Parallelogram(width, height);

        public PointyHexOp<TCell> Hexagon(int side) => Hexagon(PointyHexPoint.Zero, side);

        /// <summary>Side cells along each edge: the points less than side steps from centre.</summary>
        public PointyHexOp<TCell> Hexagon(PointyHexPoint centre, int side)
        {
            var r = side - 1;
            return Add(from y in Enumerable.Range(-r, 2 * r + 1)
                from x in Enumerable.Range(-r, 2 * r + 1)
                where Math.Abs(x + y) <= r
                select centre + new PointyHexPoint(x, y));
        }

        /// <summary>Side cells on the bottom row, one fewer on each row up.</summary>
        public PointyHexOp<TCell> UpTriangle(int side) =>
            Add(from y in Enumerable.Range(0, side) from x in Enumerable.Range(0, side - y) select new PointyHexPoint(x, y));

        /// <summary>One cell on the bottom row, one more on each row up, side on the top one.</summary>
        public PointyHexOp<TCell> DownTriangle(int side) =>
            Add(from y in Enumerable.Range(0, side) from x in Enumerable.Range(side - 1 - y, y + 1) select new PointyHexPoint(x, y));

        /// <summary>Side steps NorthEast by side steps NorthWest: a rhombus standing on a corner.</summary>
        public PointyHexOp<TCell> Diamond(int side) =>
            Add(from a in Enumerable.Range(0, side) from b in Enumerable.Range(0, side) select new PointyHexPoint(-b, a + b));

        public PointyHexOp<TCell> Single() => Add(new[] {PointyHexPoint.Zero});

        /// <summary>Storage is the shape's bounding box; the grid is moved by its lowest corner.</summary>
        public PointyHexGrid<TCell> EndShape()
        {
            var storage = PointyHexGrid<TCell>.CalculateStorage(points);
            var offset = PointyHexGrid<TCell>.GridPointFromArrayPoint(storage.offset);
            return new PointyHexGrid<TCell>(storage.dimensions.X, storage.dimensions.Y, stored => points.Contains(stored.MoveBy(offset)), offset);
        }

        private PointyHexOp<TCell> Rows(int height, Func<int, int> start, Func<int, int> end) =>
            Add(from y in Enumerable.Range(0, height)
                from x in Enumerable.Range(start(y), end(y) - start(y))
                select new PointyHexPoint(x - y / 2, y));

        private PointyHexOp<TCell> Add(IEnumerable<PointyHexPoint> shape)
        {
            points.UnionWith(shape);
            return this;
        }
    }

    public static class GridExtensions
    {
        /// <summary>The points whose cells satisfy the predicate.</summary>
        public static IEnumerable<TPoint> WhereCell<TCell, TPoint>(this IGrid<TCell, TPoint> grid, Func<TCell, bool> predicate) =>
            grid.Where(point => predicate(grid[point]));

        public static void Apply<TCell, TPoint>(this IGrid<TCell, TPoint> grid, Action<TCell> action)
        {
            foreach (var point in grid)
            {
                action(grid[point]);
            }
        }
    }
}
