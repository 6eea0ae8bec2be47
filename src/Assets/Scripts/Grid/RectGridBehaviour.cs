/*
 * Specializes the generic GridSetup base for a square grid of PuzzleCell. It supplies four sides,
 * eight rotation names, opposite-side arithmetic and neighbour offsets, and it exposes base
 * members through explicit IGridSetup implementations. CheckConnections recomputes each cell's
 * connection state against its in-grid neighbours, using side indices 0–3 for right, down, left
 * and up. It fires the callback once the base reports every cell connected. GenerateHalf and
 * GenerateAll drive the base Generate, one with a mirror map and the other with the cells already
 * on the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Gamelogic.Grids;
using Gamelogic.Utils;
using UnityEngine;

namespace Assets.Scripts.Grid {
    public class RectGridBehaviour : GridSetup<RectPoint>, IGridSetup {
        public RectGridBehaviour(RectGrid<PuzzleCell> grid, IMap3D<RectPoint> map)
            : base(grid, map) {
        }

        /// <summary>
        /// The sides are numbered 0–3 in the order right, down, left, up, matching CheckConnections
        /// and GetNeighbours.
        /// </summary>
        protected override int SideNumber { get; } = 4;

        /// <summary>
        /// The four plain side names come first, then the same four with a "+" suffix, and a new
        /// list is built on every access.
        /// </summary>
        protected override List<string> AvailableRotations => new List<string> {Side.Right.ToString(), Side.Down.ToString(), Side.Left.ToString(), Side.Up.ToString(), Side.Right + "+", Side.Down + "+", Side.Left + "+", Side.Up + "+"};
        public override JsonPuzzleParts Parts => Main.Instance.Parts;

        protected override Pins GetBySide(string side, Pins pins) {
            return RectCellBehaviour.GetBySide(side, pins);
        }

        /// <summary>
        /// The opposite side is two steps around: right 0 pairs with left 2 and down 1 pairs with
        /// up 3, for example (3+2)%4 = 1.
        /// </summary>
        protected override int GetNeighbourSideNumber(int sideNumber) {
            return (sideNumber + 2) % 4;
        }

        protected override Pins MirrorBySide(Pins pins, string side) {
            return pins.MirrorBySide(side);
        }

        public int Width => grid.Width;

        public int Height => grid.Height;

        public int FormSide => 1;

        public GridForm Form => GridForm.Rectangle;

        public GridShape GridShape => GridShape.Square;

        public Type ShapeEnumType => typeof(Shape);

        public Type SideEnumType => typeof(Side);

        /// <summary>
        /// Each cell's IsConnected and PinStates are cleared before checking, so state from an
        /// earlier pass does not carry over. The method returns true and invokes the callback only
        /// when IsAllConnected holds.
        /// </summary>
        public bool CheckConnections(Action callback) {
            foreach (var point in grid) {
                var current = grid[point];
                current.IsConnected = false;
                current.PinStates.Clear();

                // Down is y-1 and up is y+1. Neighbours outside the grid are skipped via Contains,
                // so edge cells check fewer sides.
                var right = point.MoveBy(new RectPoint(1, 0));
                var down = point.MoveBy(new RectPoint(0, -1));
                var left = point.MoveBy(new RectPoint(-1, 0));
                var up = point.MoveBy(new RectPoint(0, 1));

                if (grid.Contains(right)) {
                    current.CheckNeighbour(0, grid[right]);
                }

                if (grid.Contains(down)) {
                    current.CheckNeighbour(1, grid[down]);
                }

                if (grid.Contains(left)) {
                    current.CheckNeighbour(2, grid[left]);
                }

                if (grid.Contains(up)) {
                    current.CheckNeighbour(3, grid[up]);
                }

                // A cell becomes connected only if its own pin check passes after all its
                // neighbours were compared.
                if (current.IsPinsConnected()) {
                    current.IsConnected = true;
                }
            }

            if (IsAllConnected) {
                callback.Invoke();
                return true;
            }

            return false;
        }

        public void CheckColorsInEditor() {
        }

        public void ForEachCellXY(Action<PuzzleCell, int, int> action) {
            foreach (var point in grid) {
                action(grid[point], point.X, point.Y);
            }
        }

        public void GenerateAngle30() {
        }

        public override IGridSetup BuildGrid(GameObject root) {
            // Always builds a 10 by 7 grid at the current scale, whatever this grid's size is.
            return Views.CreateRectGrid(root, 10, 7, scale);
        }

        /// <summary>
        /// Reset clears the board first. Each cell in the two leftmost columns is paired with its
        /// mirror at Width-1-x, so with Width 10 column 0 pairs with 9 and column 1 with 8.
        /// </summary>
        public void GenerateHalf() {
            Reset();
            var symMap = new Dictionary<RectPoint, RectPoint>();
            for (int x = 0; x < 2; x++) {
                for (int y = 0; y < Height; y++) {
                    symMap.Add(new RectPoint(x, y), new RectPoint(Width - 1 - x, y));
                }
            }

            // Generation is restricted to points with x below 2, with a limit of 11.
            Generate(symMap, grid.Where(point => point.X < 2), limit: 11);
        }

        public void GenerateAll() {
            // There is no Reset and no symmetry map, so cells whose Shape is not "None" are kept
            // and passed as already placed, with a limit of 555.
            Generate(null, grid.Where(point => true), limit: 555, alreadyOnBoardCells: grid.WhereCell(cell => cell.Shape != "None").ToList());
        }

        public void GenerateHorizontalHalf() {
        }

        public void Paint(Dictionary<string, ShapeColor> paintedSet, int count) {
        }

        public void GenerateAllWithKeys() {
        }

        public void OpenColorPaleteInEditor() {
        }

        public void CloseColorPaleteInEditor() {
        }

        /// <summary>
        /// The four points follow the side index order and are not filtered against the grid, so
        /// callers must check Contains.
        /// </summary>
        protected override List<RectPoint> GetNeighbours(RectPoint point) {
            var right = point.MoveBy(new RectPoint(1, 0));
            var down = point.MoveBy(new RectPoint(0, -1));
            var left = point.MoveBy(new RectPoint(-1, 0));
            var up = point.MoveBy(new RectPoint(0, 1));
            return new List<RectPoint> {right, down, left, up};
        }

        /// <summary>
        /// The explicit interface members below forward to the base implementations.
        /// </summary>
        bool IGridSetup.HasAnyHighlight => HasAnyHighlight;

        bool IGridSetup.Contains(Vector3 worldPosition) {
            return Contains(worldPosition);
        }

        List<int> IGridSetup.GetPuzzleCellIndexes(JsonLevel level) {
            return GetPuzzleCellIndexes(level);
        }

        List<int> IGridSetup.GetFixedCellIndexes(JsonLevel level) {
            return GetFixedCellIndexes(level);
        }

        List<JsonCell> IGridSetup.ToJsonCells() {
            return ToJsonCells();
        }

        List<PuzzleCell> IGridSetup.GetCells() {
            return GetCells();
        }

        PuzzleCell IGridSetup.FirstHighlightedCell => FirstHighlightedCell;

        PuzzleCell IGridSetup.GetCell(Vector3 worldPosition) {
            return GetCell(worldPosition);
        }

        PuzzleCell IGridSetup.GetCellByFlatIndex(int index) {
            return GetCellByFlatIndex(index);
        }

        void IGridSetup.SaveAsJsonDictionary() {
            SaveAsJsonDictionary();
        }

        void IGridSetup.FillWithSaved() {
            FillWithSaved();
        }

        void IGridSetup.FillWithJsonCell(PuzzleCell cell, JsonCell tpl) {
            FillWithJsonCell(cell, tpl);
        }

        void IGridSetup.ForEachCell(Action<PuzzleCell> action) {
            ForEachCell(action);
        }

        void IGridSetup.Reset() {
            Reset();
        }

        void IGridSetup.HiglightOff() {
            HiglightOff();
        }

        void IGridSetup.DisableNeighbourPinSprites(Vector3 worldPosition) {
            DisableNeighbourPinSprites(worldPosition);
        }

        void IGridSetup.NarrowBuild(ConstructorGrid constructorGrid) {
            NarrowBuild(constructorGrid);
        }
    }
}
