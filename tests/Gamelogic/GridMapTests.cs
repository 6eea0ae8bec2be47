/*
 * Checks that a PointyHexMap built from (40, 46) maps twelve points around each hex centre of a
 * side-4 hexagon, within 14 by 16, back to that hex.
 */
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
                    // Steps of 0.52 radians make twelve points around the hex centre.
                    var near = map.GridToWorld(p) + new Vector2(14 * Mathf.Cos(k * 0.52f), 16 * Mathf.Sin(k * 0.52f));
                    Assert.Equal(p, map.RawWorldToGrid(near));
                }
            }
        }
    }
}
