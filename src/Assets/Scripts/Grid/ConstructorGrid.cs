using System.Collections.Generic;
using System.Linq;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    /// <summary>
    /// The editor's parts picker: a board of every part (or of the parts that fit a highlighted
    /// cell). A click on one of its cells, while it is shown, chooses that part.
    /// </summary>
    public class ConstructorGrid : Singleton<ConstructorGrid>
    {
        public IGridSetup gridSetup;

        public void Build(IGridSetup setup)
        {
            Views.DespawnPuzzleCells(transform);
            gridSetup = setup.BuildGrid(gameObject);
            Build(setup.Parts.dictionary.Keys.ToList());
        }

        /// <summary>Lays out the given parts, one a cell in the grid's order.</summary>
        public void Build(List<string> shapes)
        {
            var cells = gridSetup.GetCells();
            for (var i = 0; i < cells.Count; i++)
            {
                cells[i].Shape = i < shapes.Count ? shapes[i] : "None";
            }
        }

        private void Update()
        {
            if (!Input.GetMouseButtonDown(0)) return;

            var worldPoint = GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);
            if (gridSetup.Contains(worldPoint))
            {
                Main.Instance.OnChooseElement(gridSetup.GetCell(worldPoint));
            }
        }
    }
}
