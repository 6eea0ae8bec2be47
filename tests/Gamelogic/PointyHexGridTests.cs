/*
 * Checks PointyHexGrid's shape factories by the points they list, plus cell storage, spiral order,
 * storage bounds, wrapped grids and vertex and edge grids. Cells grids hold ints where only the
 * points matter; Labels grids are filled by Labelled with each point's own text, so reading any
 * point shows which stored cell it landed on, which is how the wrapped tests see across a seam.
 */
using System.Linq;
using Gamelogic;
using Gamelogic.Grids;
using Xunit;
using Cells = Gamelogic.Grids.PointyHexGrid<int>;
using Labels = Gamelogic.Grids.PointyHexGrid<string>;

namespace Tests
{
    public class PointyHexGridTests
    {
        private static PointyHexPoint P(int x, int y) => new PointyHexPoint(x, y);

        /// <summary>
        /// Writes each point's text into its cell and returns the same grid, so it can wrap a
        /// factory call.
        /// </summary>
        private static IGrid<string, PointyHexPoint> Labelled(IGrid<string, PointyHexPoint> grid)
        {
            foreach (var p in grid) grid[p] = p.ToString();
            return grid;
        }

        [Fact]
        public void EachShapeHoldsThePointsItsNameSays()
        {
            Assert.Equal("[(0, 0), (1, 0), (0, 1), (1, 1), (-1, 2), (0, 2)]", Cells.Rectangle(2, 3).ToString());
            Assert.Equal("[(0, 0), (1, 0), (2, 0), (0, 1), (1, 1)]", Cells.ThinRectangle(3, 2).ToString());
            Assert.Equal("[(0, 0), (1, 0), (-1, 1), (0, 1), (1, 1)]", Cells.FatRectangle(2, 2).ToString());
            Assert.Equal("[(0, 0), (1, 0), (2, 0), (0, 1), (1, 1), (2, 1)]", Cells.Parallelogram(3, 2).ToString());
            Assert.Equal(Cells.Parallelogram(3, 2).ToString(), Cells.Default(3, 2).ToString());
            // Hexagon(2) is the centre and its six neighbours, seven points.
            Assert.Equal("[(0, -1), (1, -1), (-1, 0), (0, 0), (1, 0), (-1, 1), (0, 1)]", Cells.Hexagon(2).ToString());
            // A hexagon with a centre is the origin hexagon shifted by that centre.
            Assert.Equal(Cells.Hexagon(3).Select(p => p + P(4, -1)), Cells.Hexagon(P(4, -1), 3));
            Assert.Equal("[(0, 0), (1, 0), (0, 1)]", Cells.UpTriangle(2).ToString());
            Assert.Equal("[(1, 0), (0, 1), (1, 1)]", Cells.DownTriangle(2).ToString());
            Assert.Equal("[(0, 0), (-1, 1), (0, 1), (-1, 2)]", Cells.Diamond(2).ToString());
            Assert.Equal("[(0, 0)]", Cells.Single().ToString());
        }

        [Fact]
        public void NonSquareShapeStoresEveryCellApart()
        {
            var grid = Labelled(Labels.Rectangle(4, 3));

            // A 4 by 3 rectangle holds 12 cells, each read back with its own label.
            Assert.Equal(12, grid.Count());
            Assert.All(grid, p => Assert.Equal(p.ToString(), grid[p]));
            Assert.False(grid.Contains(P(4, 0)));
        }

        [Fact]
        public void SpiralGoesRoundTheRingsAndSkipsPointsOffTheGrid()
        {
            var spiral = Cells.Hexagon(3).GetSpiralIterator(3).ToList();

            // The spiral starts at the centre and then goes round the first ring from (0, -1).
            Assert.Equal("[(0, 0), (0, -1), (1, -1), (1, 0), (0, 1), (-1, 1), (-1, 0)]", spiral.Take(7).ListToString());
            // Rings of 1, 6 and 12 points give all 19 points of Hexagon(3), none repeated.
            Assert.Equal(19, spiral.Distinct().Count());
            // (1, 1) is not a neighbour of (0, 0), so a size-2 spiral reaches only three of the
            // four points.
            Assert.Equal("[(0, 0), (1, 0), (0, 1)]", Cells.Parallelogram(2, 2).GetSpiralIterator(2).ListToString());
        }

        [Fact]
        public void CalculateStorageGivesTheBoundingBox()
        {
            var storage = Cells.CalculateStorage(new[] {P(-2, 1), P(3, 4), P(0, 2)});

            // x spans −2 to 3 and y 1 to 4, so the box starts at (-2, 1) with a size of 6 by 4.
            Assert.Equal(new IntRect(new ArrayPoint(-2, 1), new ArrayPoint(6, 4)), storage);
        }

        [Fact]
        public void WrappedGridsReadTheCellAcrossTheSeam()
        {
            // Seven hexes on a torus: each one's six neighbours are the other six.
            var hexagon = Labelled(Labels.WrappedHexagon(2));
            Assert.All(hexagon, p => Assert.Equal(
                hexagon.Where(q => q != p).Select(q => q.ToString()).OrderBy(s => s),
                PointyHexPoint.MainDirections.Select(d => hexagon[p + d]).OrderBy(s => s)));

            var torus = Labelled(Labels.WrappedParallelogram(3, 2));
            var rows = Labelled(Labels.HorizontallyWrappedParallelogram(3, 2));
            var columns = Labelled(Labels.VerticallyWrappedParallelogram(3, 2));
            // With width 3 and height 2, x 4 wraps to 1 and y −2 to 0.
            Assert.Equal("(1, 0)", torus[P(4, -2)]);
            Assert.Equal("(1, 1)", rows[P(-2, 1)]);
            // Rows wrap only across x, so y 2 lies off the grid.
            Assert.False(rows.Contains(P(1, 2)));
            Assert.Equal("(1, 1)", columns[P(1, 3)]);
            Assert.False(columns.Contains(P(3, 1)));
            // Row 2 of this rectangle runs from x −1, so x 2 wraps back by 3 to −1.
            Assert.Equal("(-1, 2)", Labelled(Labels.HorizontallyWrappedRectangle(3, 3))[P(2, 2)]);
        }

        [Fact]
        public void VertexAndEdgeGridsHoldEveryCornerAndSideAndTheirFacesAgree()
        {
            var grid = Cells.Hexagon(2);
            var vertices = grid.MakeVertexGrid<int>();
            var edges = grid.MakeEdgeGrid<int>();

            // Every corner and side of every cell, each naming the cells that name it, which touch.
            Assert.Equal(24, vertices.Count());
            // Seven hexes have 42 sides, and the 12 shared between neighbours are counted once: 42
            // − 12 = 30.
            Assert.Equal(30, edges.Count());
            Assert.All(grid, p => Assert.All(p.GetVertices(), v => Assert.True(vertices.Contains(v) && v.GetVertexFaces().Contains(p))));
            Assert.All(grid, p => Assert.All(p.GetEdges(), e => Assert.True(edges.Contains(e) && e.GetEdgeFaces().Contains(p))));
            // The faces at a vertex touch each other in pairs, while the two faces of an edge
            // touch only each other.
            Assert.All(vertices, v => Assert.All(v.GetVertexFaces(), f => Assert.True(f.GetVertices().Contains(v) && v.GetVertexFaces().Count(g => Touch(f, g)) == 2)));
            Assert.All(edges, e => Assert.All(e.GetEdgeFaces(), f => Assert.True(f.GetEdges().Contains(e) && e.GetEdgeFaces().Count(g => Touch(f, g)) == 1)));
        }

        /// <summary>
        /// Two points touch when one is a single main direction away from the other.
        /// </summary>
        private static bool Touch(PointyHexPoint a, PointyHexPoint b) => PointyHexPoint.MainDirections.Contains(b.MoveBackBy(a));
    }
}
