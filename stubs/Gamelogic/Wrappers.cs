// Stand-in for the Gamelogic Grids library, written from this project's callers (not the library itself).
// Wrapped grids: boards whose edges join up, so that stepping off one side comes back on the other.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
    /// <summary>Takes any point to the grid point it stands for.</summary>
    public interface IPointWrapper<TPoint>
    {
        TPoint Wrap(TPoint point);
    }

    /// <summary>Reads, writes and tests every point through the wrapper; enumerates the inner grid.</summary>
    public class WrappedGrid<TCell, TPoint> : IGrid<TCell, TPoint>
    {
        private readonly IGrid<TCell, TPoint> grid;
        private readonly IPointWrapper<TPoint> wrapper;

        public WrappedGrid(IGrid<TCell, TPoint> grid, IPointWrapper<TPoint> wrapper)
        {
            this.grid = grid;
            this.wrapper = wrapper;
        }

        public int Width => grid.Width;
        public int Height => grid.Height;

        public TCell this[TPoint point]
        {
            get { return grid[wrapper.Wrap(point)]; }
            set { grid[wrapper.Wrap(point)] = value; }
        }

        public bool Contains(TPoint point) => grid.Contains(wrapper.Wrap(point));

        public IEnumerator<TPoint> GetEnumerator() => grid.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Onto the parallelogram x in [0, width), y in [0, height): a torus.</summary>
    public class PointyHexParallelogramWrapper : IPointWrapper<PointyHexPoint>
    {
        private readonly int width;
        private readonly int height;

        public PointyHexParallelogramWrapper(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public PointyHexPoint Wrap(PointyHexPoint point) => new PointyHexPoint(GLMathf.Mod(point.X, width), GLMathf.Mod(point.Y, height));
    }

    /// <summary>X into [0, width); Y unchanged.</summary>
    public class PointyHexHorizontalWrapper : IPointWrapper<PointyHexPoint>
    {
        private readonly int width;

        public PointyHexHorizontalWrapper(int width)
        {
            this.width = width;
        }

        public PointyHexPoint Wrap(PointyHexPoint point) => new PointyHexPoint(GLMathf.Mod(point.X, width), point.Y);
    }

    /// <summary>Y into [0, height); X unchanged.</summary>
    public class PointyHexVerticalWrapper : IPointWrapper<PointyHexPoint>
    {
        private readonly int height;

        public PointyHexVerticalWrapper(int height)
        {
            this.height = height;
        }

        public PointyHexPoint Wrap(PointyHexPoint point) => new PointyHexPoint(point.X, GLMathf.Mod(point.Y, height));
    }

    /// <summary>
    /// Onto the hexagon of the given side about the origin. With r = side - 1, copies of it tile
    /// the plane moved by whole steps of t0 = (2r + 1, -r) and t1 = (r, r + 1), t0 turned by 60
    /// degrees; their parallelogram holds 3r² + 3r + 1 cells, one hexagon's worth.
    /// </summary>
    public class PointyHexHexagonWrapper : IPointWrapper<PointyHexPoint>
    {
        private readonly int r;
        private readonly PointyHexPoint t0;
        private readonly PointyHexPoint t1;

        public PointyHexHexagonWrapper(int side)
        {
            r = side - 1;
            t0 = new PointyHexPoint(2 * r + 1, -r);
            t1 = new PointyHexPoint(r, r + 1);
        }

        /// <summary>
        /// The point lies in the parallelogram cell of t0 and t1 whose lowest corner is a t0 + b t1;
        /// the copy it belongs to is centred on one of that cell's four corners.
        /// </summary>
        public PointyHexPoint Wrap(PointyHexPoint point)
        {
            var n = 3 * r * r + 3 * r + 1;
            var a = GLMathf.Div((r + 1) * point.X - r * point.Y, n);
            var b = GLMathf.Div(r * point.X + (2 * r + 1) * point.Y, n);
            for (var i = a; i <= a + 1; i++)
            {
                for (var j = b; j <= b + 1; j++)
                {
                    var q = point.MoveBackBy(t0 * i + t1 * j);
                    if (Math.Max(Math.Abs(q.X), Math.Max(Math.Abs(q.Y), Math.Abs(q.X + q.Y))) <= r)
                    {
                        return q;
                    }
                }
            }
            throw new InvalidOperationException("No copy of the hexagon holds " + point);
        }
    }
}
