// Stand-in for the Gamelogic Grids library, written from this project's callers (not the library itself).
// Grid points: values with equality and hashing, and a ToString that tells them apart ("(1, 2)",
// "(1, 2, 1)"), since the game names cell objects and keys rotations by it.
using System;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
    /// <summary>X and Y let a grid find a point's storage slot.</summary>
    public interface IGridPoint<TPoint> : IEquatable<TPoint>
    {
        int X { get; }
        int Y { get; }
    }

    /// <summary>A point whose faces are the cells meeting at it.</summary>
    public interface IVertex<TPoint>
    {
        IEnumerable<TPoint> GetVertexFaces();
    }

    /// <summary>A point whose faces are the two cells on either side of it.</summary>
    public interface IEdge<TPoint>
    {
        IEnumerable<TPoint> GetEdgeFaces();
    }

    public readonly record struct ArrayPoint(int X, int Y);

    /// <summary>A block of array points: offset is its lowest corner, dimensions its size.</summary>
    public readonly record struct IntRect(ArrayPoint offset, ArrayPoint dimensions);

    public readonly record struct RectPoint(int X, int Y) : IGridPoint<RectPoint>
    {
        public RectPoint MoveBy(RectPoint offset) => new RectPoint(X + offset.X, Y + offset.Y);

        public override string ToString() => $"({X}, {Y})";
    }

    /// <summary>Flat-topped hexes: (1, 0) is up right, (0, 1) up, (1, -1) down right.</summary>
    public readonly record struct FlatHexPoint(int X, int Y) : IGridPoint<FlatHexPoint>
    {
        public FlatHexPoint MoveBy(FlatHexPoint offset) => new FlatHexPoint(X + offset.X, Y + offset.Y);

        public override string ToString() => $"({X}, {Y})";
    }

    /// <summary>
    /// Pointy-topped hexes in axial coordinates: East (1, 0), NorthEast (0, 1) and so on round.
    /// </summary>
    public readonly record struct PointyHexPoint(int X, int Y) : IGridPoint<PointyHexPoint>
    {
        public static readonly PointyHexPoint Zero = new PointyHexPoint(0, 0);
        public static readonly PointyHexPoint East = new PointyHexPoint(1, 0);
        public static readonly PointyHexPoint NorthEast = new PointyHexPoint(0, 1);
        public static readonly PointyHexPoint NorthWest = new PointyHexPoint(-1, 1);
        public static readonly PointyHexPoint West = new PointyHexPoint(-1, 0);
        public static readonly PointyHexPoint SouthWest = new PointyHexPoint(0, -1);
        public static readonly PointyHexPoint SouthEast = new PointyHexPoint(1, -1);

        /// <summary>Counter-clockwise from East.</summary>
        public static readonly IEnumerable<PointyHexPoint> MainDirections = new[] {East, NorthEast, NorthWest, West, SouthWest, SouthEast};

        public PointyHexPoint BasePoint => this;

        public static PointyHexPoint operator +(PointyHexPoint a, PointyHexPoint b) => new PointyHexPoint(a.X + b.X, a.Y + b.Y);

        public static PointyHexPoint operator *(PointyHexPoint a, int n) => new PointyHexPoint(a.X * n, a.Y * n);

        public PointyHexPoint MoveBy(PointyHexPoint offset) => this + offset;

        public PointyHexPoint MoveBackBy(PointyHexPoint offset) => new PointyHexPoint(X - offset.X, Y - offset.Y);

        /// <summary>
        /// Counter-clockwise from the upper right corner. Corner (x, y, 0) is shared by hexes
        /// (x, y), (x + 1, y), (x, y + 1); corner (x, y, 1) by (x + 1, y), (x, y + 1), (x + 1, y + 1).
        /// </summary>
        public IEnumerable<FlatTriPoint> GetVertices() => new[]
        {
            new FlatTriPoint(X, Y, 0), new FlatTriPoint(X - 1, Y, 1), new FlatTriPoint(X - 1, Y, 0),
            new FlatTriPoint(X - 1, Y - 1, 1), new FlatTriPoint(X, Y - 1, 0), new FlatTriPoint(X, Y - 1, 1),
        };

        /// <summary>
        /// Counter-clockwise from the east side. Edge (x, y, i) lies between hex (x, y) and its
        /// East, NorthEast or NorthWest neighbour for i = 0, 1, 2.
        /// </summary>
        public IEnumerable<PointyRhombPoint> GetEdges() => new[]
        {
            new PointyRhombPoint(X, Y, 0), new PointyRhombPoint(X, Y, 1), new PointyRhombPoint(X, Y, 2),
            new PointyRhombPoint(X - 1, Y, 0), new PointyRhombPoint(X, Y - 1, 1), new PointyRhombPoint(X + 1, Y - 1, 2),
        };

        public override string ToString() => $"({X}, {Y})";
    }

    /// <summary>
    /// Triangles with flat bases: (x, y, 0) points up, (x, y, 1) down. Also the corners of
    /// pointy hexes (see PointyHexPoint.GetVertices).
    /// </summary>
    public readonly record struct FlatTriPoint(int X, int Y, int I) : IGridPoint<FlatTriPoint>, IVertex<PointyHexPoint>
    {
        public static FlatTriPoint operator +(FlatTriPoint a, FlatTriPoint b) => new FlatTriPoint(a.X + b.X, a.Y + b.Y, a.I + b.I);

        public FlatTriPoint MoveBy(FlatTriPoint offset) => this + offset;

        /// <summary>Up and down triangles take turns, so this colours neighbours apart.</summary>
        public int GetColor2() => I;

        public IEnumerable<PointyHexPoint> GetVertexFaces() => I == 0
            ? new[] {new PointyHexPoint(X, Y), new PointyHexPoint(X + 1, Y), new PointyHexPoint(X, Y + 1)}
            : new[] {new PointyHexPoint(X + 1, Y), new PointyHexPoint(X, Y + 1), new PointyHexPoint(X + 1, Y + 1)};

        public override string ToString() => $"({X}, {Y}, {I})";
    }

    /// <summary>The sides of pointy hexes (see PointyHexPoint.GetEdges).</summary>
    public readonly record struct PointyRhombPoint(int X, int Y, int I) : IGridPoint<PointyRhombPoint>, IEdge<PointyHexPoint>
    {
        private static readonly PointyHexPoint[] EdgeDirections = {PointyHexPoint.East, PointyHexPoint.NorthEast, PointyHexPoint.NorthWest};

        public static PointyRhombPoint operator +(PointyRhombPoint a, PointyRhombPoint b) => new PointyRhombPoint(a.X + b.X, a.Y + b.Y, a.I + b.I);

        public IEnumerable<PointyHexPoint> GetEdgeFaces()
        {
            var face = new PointyHexPoint(X, Y);
            return new[] {face, face + EdgeDirections[I]};
        }

        public override string ToString() => $"({X}, {Y}, {I})";
    }

    /// <summary>Floored, so -1 div 2 is -1 and -1 mod 2 is 1.</summary>
    public static class GLMathf
    {
        public static int Mod(int value, int divisor) => ((value % divisor) + divisor) % divisor;

        public static int Div(int value, int divisor) => (value - Mod(value, divisor)) / divisor;
    }

    public class ExperimentalAttribute : Attribute
    {
    }
}
