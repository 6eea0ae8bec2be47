/*
 * Builds a FlatTriTest by hand on a reset engine, lets one frame lay out its triangle grid under
 * Root, then clicks on one cell and checks that it alone is highlighted.
 */
using System.Linq;
using Gamelogic.Grids.Examples;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class FlatTriTestTests
    {
        [Fact]
        public void ClickTogglesTheHighlightOfTheTriangleUnderThePointer()
        {
            Engine.Reset();
            new GameObject("Camera").AddComponent<Camera>().transform.localPosition = new Vector3(0, 0, -10);
            SpriteCell prefab;
            using (Engine.Prefab())
            {
                prefab = new GameObject("Cell").AddComponent<SpriteCell>();
            }
            var root = new GameObject("Root");
            var test = new GameObject("Test").AddComponent<FlatTriTest>();
            test.cellPrefab = prefab;
            test.root = root;
            // The first frame builds the grid, giving Root 150 child cells.
            Engine.Frame();

            Assert.Equal(150, root.transform.childCount);
            // Points the mouse at the world position of cell (1, -2, 1) and presses the left
            // button.
            Input.mousePosition = root.transform.Find("(1, -2, 1)").position;
            Input.SetMouseButton(0, true);
            Engine.Frame();

            var lit = root.GetComponentsInChildren<SpriteCell>().Where(c => c.HighlightOn).Select(c => c.name);
            Assert.Equal(new[] {"(1, -2, 1)"}, lit);
        }
    }
}
