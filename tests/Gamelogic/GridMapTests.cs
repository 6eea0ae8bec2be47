using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GridMapTests
    {
        [Fact]
        public void PointyHexMapFindsTheHexAroundPointsNearItsMiddle()
        {
            var map = new PointyHexMap(new Vector2(40, 46));

            foreach (var p in PointyHexGrid<int>.Hexagon(4))
            {
                for (var k = 0; k < 12; k++)
                {
                    var near = map.GridToWorld(p) + new Vector2(14 * Mathf.Cos(k * 0.52f), 16 * Mathf.Sin(k * 0.52f));
                    Assert.Equal(p, map.RawWorldToGrid(near));
                }
            }
        }

        [Fact]
        public void GameMapsCentreTheGridInTheWindowAndFindEachCellBack()
        {
            Check(new RectGrid<int>(4, 3), new RectMap(new Vector2(256, 256) * 0.5f));
            Check(FlatHexGrid<int>.Hexagon(3), new FlatHexMap(new Vector2(100, 87)));
            Check(FlatHexGrid<int>.Rectangle(4, 3), new FlatHexMap(new Vector2(100, 87)));
            Check(FlatTriGrid<int>.BeginShape().Hexagon(2).EndShape(), new FlatTriMap(new Vector2(211, 183)));
            Check(FlatTriGrid<int>.BeginShape().Rectangle(3, 2).EndShape(), new FlatTriMap(new Vector2(211, 183)));
        }

        private static void Check<TPoint>(IGrid<int, TPoint> grid, AbstractMap<TPoint> raw)
        {
            var map = raw.WithWindow(new Rect(100, 50, 800, 600)).AlignMiddleCenter(grid).AnchorCellMiddleCenter().To3DXY();
            var middles = grid.Select(p => map[p]).ToList();

            Assert.Equal(500, (middles.Min(m => m.x) + middles.Max(m => m.x)) / 2, 2);
            Assert.Equal(350, (middles.Min(m => m.y) + middles.Max(m => m.y)) / 2, 2);
            Assert.All(grid, p => Assert.Equal(p, map[map[p]]));
        }

        [Fact]
        public void NeighbourOffsetsOfTheGameMeetOnScreen()
        {
            // FlatHexGridBehaviour's sides 0 to 5 go clockwise from up right.
            var hex = new FlatHexMap(new Vector2(2, Mathf.Sqrt(3)));
            var sides = new[] {(1, 0), (1, -1), (0, -1), (-1, 0), (-1, 1), (0, 1)};
            for (var k = 0; k < 6; k++)
            {
                var angle = (30 - 60 * k) * Mathf.Deg2Rad;
                Near(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Mathf.Sqrt(3), hex.GridToWorld(new FlatHexPoint(sides[k].Item1, sides[k].Item2)));
            }

            // FlatTriGridBehaviour: an up triangle's sides 0, 1, 2 are right, below and left (a down
            // triangle's are the same pairs seen from the other side).
            var tri = new FlatTriMap(new Vector2(2, 2));
            var up = new FlatTriPoint(0, 0, 0);
            Near(new Vector2(1, 0), tri.GridToWorld(up.MoveBy(new FlatTriPoint(0, 0, 1))) - tri.GridToWorld(up));
            Near(new Vector2(0, -2), tri.GridToWorld(up.MoveBy(new FlatTriPoint(0, -1, 1))) - tri.GridToWorld(up));
            Near(new Vector2(-1, 0), tri.GridToWorld(up.MoveBy(new FlatTriPoint(-1, 0, 1))) - tri.GridToWorld(up));
        }

        private static void Near(Vector2 expected, Vector2 actual) => Assert.True(expected == actual, expected + " != " + actual);
    }
}
