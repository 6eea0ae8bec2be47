// Stand-in for the Gamelogic Grids library, written from this project's callers (not the library itself).
// Maps between grid points and world positions. GridToWorld gives a cell's middle; the 3D map adds
// the shift that AlignMiddleCenter chose, and takes it off again before RawWorldToGrid.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic.Grids
{
    public interface IMap3D<TPoint>
    {
        Vector3 this[TPoint point] { get; }

        /// <summary>The cell holding the point; for a point off the grid, a point the grid does not contain.</summary>
        TPoint this[Vector3 point] { get; }
    }

    public abstract class AbstractMap<TPoint>
    {
        protected readonly Vector2 cellDimensions;
        private Rect window;
        private Vector2 shift;

        protected AbstractMap(Vector2 cellDimensions)
        {
            this.cellDimensions = cellDimensions;
        }

        public abstract Vector2 GridToWorld(TPoint point);

        public abstract TPoint RawWorldToGrid(Vector2 point);

        public AbstractMap<TPoint> WithWindow(Rect window)
        {
            this.window = window;
            return this;
        }

        /// <summary>
        /// Centres the box round the grid's cells (their middles plus half a cell each way) in the
        /// window. The half cells are the same on both sides, so the box of the middles has the
        /// same centre.
        /// </summary>
        public AbstractMap<TPoint> AlignMiddleCenter(IEnumerable<TPoint> grid)
        {
            var middles = grid.Select(GridToWorld).ToList();
            var low = new Vector2(middles.Min(m => m.x), middles.Min(m => m.y));
            var high = new Vector2(middles.Max(m => m.x), middles.Max(m => m.y));
            shift = window.center - (low + high) / 2;
            return this;
        }

        /// <summary>GridToWorld already gives each cell's middle.</summary>
        public AbstractMap<TPoint> AnchorCellMiddleCenter() => this;

        /// <summary>Grid x and y on world x and y, z 0.</summary>
        public IMap3D<TPoint> To3DXY() => new MapXY(this);

        private class MapXY : IMap3D<TPoint>
        {
            private readonly AbstractMap<TPoint> map;

            public MapXY(AbstractMap<TPoint> map)
            {
                this.map = map;
            }

            public Vector3 this[TPoint point] => map.GridToWorld(point) + map.shift;

            public TPoint this[Vector3 point] => map.RawWorldToGrid((Vector2) point - map.shift);
        }
    }

    /// <summary>Cell (x, y) has its middle at (x W, y H), (W, H) being the cell dimensions.</summary>
    public class RectMap : AbstractMap<RectPoint>
    {
        public RectMap(Vector2 cellDimensions) : base(cellDimensions)
        {
        }

        public override Vector2 GridToWorld(RectPoint point) => new Vector2(point.X * cellDimensions.x, point.Y * cellDimensions.y);

        public override RectPoint RawWorldToGrid(Vector2 point) =>
            new RectPoint(Mathf.FloorToInt(point.x / cellDimensions.x + 0.5f), Mathf.FloorToInt(point.y / cellDimensions.y + 0.5f));
    }

    /// <summary>
    /// Flat-topped hexes W wide and H high: (x, y) has its middle at (0.75 W x, H y + H x / 2), so
    /// (1, 0) is up right, (1, -1) down right, (0, -1) below, (-1, 0) down left, (-1, 1) up left
    /// and (0, 1) above.
    /// </summary>
    public class FlatHexMap : AbstractMap<FlatHexPoint>
    {
        public FlatHexMap(Vector2 cellDimensions) : base(cellDimensions)
        {
        }

        public override Vector2 GridToWorld(FlatHexPoint point) =>
            new Vector2(point.X * 0.75f * cellDimensions.x, (point.Y + point.X / 2f) * cellDimensions.y);

        /// <summary>
        /// Rounds the fractional (x, y, -x - y) to whole numbers and mends the one that moved most,
        /// which finds the hex holding the point (the hexes are an even stretch of regular ones).
        /// </summary>
        public override FlatHexPoint RawWorldToGrid(Vector2 point)
        {
            var x = point.x / (0.75f * cellDimensions.x);
            var y = point.y / cellDimensions.y - x / 2;
            var z = -x - y;
            float rx = Mathf.Round(x), ry = Mathf.Round(y), rz = Mathf.Round(z);
            float dx = Mathf.Abs(rx - x), dy = Mathf.Abs(ry - y), dz = Mathf.Abs(rz - z);
            if (dx > dy && dx > dz)
            {
                rx = -ry - rz;
            }
            else if (dy > dz)
            {
                ry = -rx - rz;
            }
            return new FlatHexPoint((int) rx, (int) ry);
        }
    }

    /// <summary>
    /// Triangles of side s = W and height h = H on the corners x A + y B, A = (s, 0), B = (s / 2, h).
    /// Up triangle (x, y, 0) has corners P, P + A, P + B and down triangle (x, y, 1) P + A, P + B,
    /// P + A + B, P = x A + y B; each has its middle at the middle of its bounding box. So the
    /// neighbours of (x, y, 0) are (x, y, 1) on the right, (x, y - 1, 1) below, (x - 1, y, 1) on the left.
    /// </summary>
    public class FlatTriMap : AbstractMap<FlatTriPoint>
    {
        public FlatTriMap(Vector2 cellDimensions) : base(cellDimensions)
        {
        }

        public override Vector2 GridToWorld(FlatTriPoint point)
        {
            var corner = new Vector2((point.X + point.Y / 2f) * cellDimensions.x, point.Y * cellDimensions.y);
            return corner + new Vector2(point.I == 0 ? cellDimensions.x / 2 : cellDimensions.x, cellDimensions.y / 2);
        }

        /// <summary>In lattice coordinates (a, b) an up triangle is the half of its unit cell where the fractions add up to less than 1.</summary>
        public override FlatTriPoint RawWorldToGrid(Vector2 point)
        {
            var b = point.y / cellDimensions.y;
            var a = (point.x - b * cellDimensions.x / 2) / cellDimensions.x;
            int x = Mathf.FloorToInt(a), y = Mathf.FloorToInt(b);
            return new FlatTriPoint(x, y, a - x + (b - y) < 1 ? 0 : 1);
        }
    }

    public static class GridBuilderUtils
    {
        /// <summary>A screen point in root's local space, through the main camera.</summary>
        public static Vector3 ScreenToWorld(GameObject root, Vector3 screenPoint) =>
            root.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPoint));
    }
}
