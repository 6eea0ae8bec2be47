/*
 * Holds one handler per screen, created by Init, and a fixed top-first order of them. That order
 * is used to close every screen and to send the back button to the topmost visible one. It also
 * builds puzzle boards: rectangle, flat-hex and flat-triangle grids of PuzzleCell. Each cell is a
 * prefab copy placed by a map that centres the grid in Main's screen rect. Each builder returns a
 * grid behaviour holding the grid, map, root and scale. Init must run before CloseAll or
 * OnBackButton, since until then every handler field is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Grid;
using Assets.Scripts.View.CellView;
using Assets.Scripts.View.Handler;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>The screens' handlers, and the factory of the boards' cells.</summary>
    public static class Views
    {
        /// <summary>
        /// Unscaled cell sizes. Each Create method multiplies its size by scale, so a scale of 0.5
        /// gives rectangle cells of 128 by 128.
        /// </summary>
        private static readonly Vector2 RectCellSize = new Vector2(256, 256);
        private static readonly Vector2 HexCellSize = new Vector2(256, 222);
        private static readonly Vector2 TriCellSize = new Vector2(256, 222);

        public static TitleViewHandler titleViewHandler;
        public static PacksViewHandler packsViewHandler;
        public static LevelsViewHandler levelsViewHandler;
        public static BoardViewHandler boardViewHandler;
        public static WinViewHandler winViewHandler;
        public static ShopViewHandler shopViewHandler;
        public static PauseViewHandler pauseViewHandler;
        public static CloudSaveViewHandler cloudSaveViewHandler;
        public static GoogleAuthAskViewHandler googleAuthAskViewHandler;
        public static BetterVersionViewHandler betterVersionViewHandler;
        public static OverwriteCloudSaveViewHandler overwriteCloudSaveViewHandler;

        public static void Init()
        {
            // Each call replaces every handler with a new instance.
            titleViewHandler = new TitleViewHandler();
            packsViewHandler = new PacksViewHandler();
            levelsViewHandler = new LevelsViewHandler();
            boardViewHandler = new BoardViewHandler();
            winViewHandler = new WinViewHandler();
            shopViewHandler = new ShopViewHandler();
            pauseViewHandler = new PauseViewHandler();
            cloudSaveViewHandler = new CloudSaveViewHandler();
            googleAuthAskViewHandler = new GoogleAuthAskViewHandler();
            betterVersionViewHandler = new BetterVersionViewHandler();
            overwriteCloudSaveViewHandler = new OverwriteCloudSaveViewHandler();
        }

        /// <summary>The topmost first: dialogs, then popups, then screens.</summary>
        private static IEnumerable<MyViewHandler> TopFirst => new MyViewHandler[]
        {
            overwriteCloudSaveViewHandler, betterVersionViewHandler, googleAuthAskViewHandler, cloudSaveViewHandler,
            shopViewHandler, pauseViewHandler, winViewHandler, boardViewHandler, levelsViewHandler, packsViewHandler, titleViewHandler,
        };

        public static void CloseAll()
        {
            // Closes every handler, visible or not, by setting its view hidden.
            foreach (var handler in TopFirst) handler.Close();
        }

        /// <summary>Escape goes to the topmost visible screen.</summary>
        public static void OnBackButton()
        {
            // FirstOrDefault gives null when no screen is visible, and ?. then skips the call, so
            // back does nothing. The handler's bool result is dropped.
            TopFirst.FirstOrDefault(handler => handler.IsVisible)?.OnBackButton();
        }

        /// <summary>A numbered board shows each cell's place in the grid's order; bg names the cells' background.</summary>
        public static IGridSetup CreateRectGrid(GameObject root, int width, int height, float scale, bool numbered = false, string bg = null)
        {
            var grid = new RectGrid<PuzzleCell>(width, height);
            // WithWindow and AlignMiddleCenter centre the whole grid within Main's screen rect.
            // To3DXY makes the map give Vector3 positions for the cells.
            var map = new RectMap(RectCellSize * scale).WithWindow(Main.Instance.ScreenRect).AlignMiddleCenter(grid).To3DXY();
            // Counts cells in the grid's enumeration order. When numbered, ++index gives the first
            // cell 1 and the second 2; otherwise 0 is passed, which leaves the cell without number
            // text.
            var index = 0;
            foreach (var point in grid)
            {
                // 4 is the side count passed to cell.Init. This behaviour factory does not use its
                // cell argument.
                grid[point] = CreateCell(root, Main.Instance.cellPrefab, point.ToString(), map[point], scale, 4,
                    cell => new RectCellBehaviour(), go => new RectUnityCellView {gameObject = go}, numbered ? ++index : 0, bg);
            }
            return new RectGridBehaviour(grid, map) {root = root, scale = scale};
        }

        /// <summary>A side above 1 gives a hexagon of that side, else a width by height rectangle.</summary>
        public static IGridSetup CreateFlatHexGrid(GameObject root, int side, int width, int height, float scale, bool numbered = false, string bg = null)
        {
            // A side of 1 or less falls back to the rectangle, so side 1 with width 3 and height 2
            // gives 6 cells.
            var grid = side > 1 ? FlatHexGrid<PuzzleCell>.Hexagon(side) : FlatHexGrid<PuzzleCell>.Rectangle(width, height);
            var map = new FlatHexMap(HexCellSize * scale).WithWindow(Main.Instance.ScreenRect).AlignMiddleCenter(grid).To3DXY();
            var index = 0;
            foreach (var point in grid)
            {
                grid[point] = CreateCell(root, Main.Instance.flatHexCellPrefab, point.ToString(), map[point], scale, 6,
                    cell => new FlatHexCellBehaviour(cell), go => new FlatHexUnityCellView {gameObject = go}, numbered ? ++index : 0, bg);
            }
            // form records the shape just built, using the same side test as above.
            return new FlatHexGridBehaviour(grid, map)
            {
                root = root, scale = scale, width = width, height = height, side = side,
                form = side > 1 ? GridForm.Hexagon : GridForm.Rectangle,
            };
        }

        /// <summary>Triangles pointing down (I = 1) are turned by 180 degrees.</summary>
        public static IGridSetup CreateFlatTriGrid(GameObject root, float scale, int side, int width, int height, GridForm form)
        {
            var shape = FlatTriGrid<PuzzleCell>.BeginShape();
            // Here form picks the shape directly, not a side test. Any form other than Hexagon
            // gives the width by height rectangle.
            var grid = (form == GridForm.Hexagon ? shape.Hexagon(side) : shape.Rectangle(width, height)).EndShape();
            var map = new FlatTriMap(TriCellSize * scale).WithWindow(Main.Instance.ScreenRect).AlignMiddleCenter(grid).To3DXY();
            foreach (var point in grid)
            {
                // Triangle cells are never numbered and keep their default background.
                grid[point] = CreateCell(root, Main.Instance.flatTriCellPrefab, point.ToString(), map[point], scale, 3,
                    cell => new FlatTriCellBehaviour(cell), go => new FlatTriUnityCellView {gameObject = go}, 0, null);
                grid[point].View.SetAngle(180 * point.I);
            }
            return new FlatTriGridBehaviour(grid, map) {root = root, scale = scale, side = side, width = width, height = height, form = form};
        }

        /// <summary>One copy of the prefab under root, named by its point, showing an empty part.</summary>
        private static PuzzleCell CreateCell(GameObject root, GameObject prefab, string name, Vector3 position, float scale, int sideNumber,
            Func<PuzzleCell, ICellBehaviour> behaviour, Func<GameObject, ICellView> view, int number, string bg)
        {
            var go = UnityEngine.Object.Instantiate(prefab);
            go.name = name;
            // SetParent with false keeps the prefab's local values. The map position and the scale
            // set next are therefore relative to root.
            go.transform.SetParent(root.transform, false);
            go.transform.localPosition = position;
            go.transform.localScale = Vector3.one * scale;

            // The view is created and initialised first, so the behaviour factory receives a cell
            // whose View is already set. Init(sideNumber) then runs with both in place.
            var cell = new PuzzleCell {gameObject = go, View = view(go)};
            cell.View.Init();
            cell.Behaviour = behaviour(cell);
            cell.Init(sideNumber);
            // The setters draw the cell's state on its view: an empty part, its mode, background and number.
            cell.Shape = cell.Shape;
            cell.Mode = cell.Mode;
            // A null bg reassigns the current background, so it is still drawn.
            cell.Bg = bg ?? cell.Bg;
            // A number of 0 or less gives null text: the unnumbered case.
            cell.NumberText = number > 0 ? number.ToString() : null;
            // Every new cell starts unhighlighted.
            cell.HighlightOn = false;
            return cell;
        }

        public static void DespawnPuzzleCells(Transform root)
        {
            // Destroys every child under root at once, not only the cells.
            root.DestroyChildrenImmediate();
        }
    }
}
