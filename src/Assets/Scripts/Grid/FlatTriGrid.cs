/*
 * Models triangular puzzle cells with three sides. The cell behaviour rotates pin layouts by side
 * name and matches pins with a neighbour, a match also requiring equal colours. The grid setup
 * gives the generic GridSetup base the triangle parts, neighbour offsets and side pairing; unlike
 * the hex grid, side n of a cell meets side n of its neighbour. Editor-only methods start
 * generation over subsets of points, open or close the colour palette and verify colours. Paint
 * randomly colours each cell's pin sprites and spreads every colour along connected pins into
 * neighbouring cells, with a shared set of painted keys preventing repaints.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.PartPicker;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using DG.Tweening;
using System.Linq;
using Assets.Scripts.Constructor;
using Domain;

namespace Assets.Scripts.Grid
{
    public class FlatTriCellBehaviour : ICellBehaviour
    {
        readonly PuzzleCell _cell;
        public FlatTriCellBehaviour(PuzzleCell cell)
        {
            _cell = cell;
        }
        public JsonPuzzleParts Parts { get { return Singleton<Main>.Instance.TriParts; } }
        public Type EnumType { get { return typeof(FlatTriShape); } }
        public Type SideEnumType { get { return typeof(FlatTriSide); } }
        /// <summary>
        /// Reads the side and original pins of the cell given to the constructor, not of the
        /// argument c.
        /// </summary>
        public Pins GetPins(PuzzleCell c)
        {
            return GetBySide(_cell.Side, _cell.OriginalPins);
        }

        /// <summary>
        /// Right, Down and Left shift the pins by 0, 1 and 2 steps; any other parsed value returns
        /// null.
        /// </summary>
        public static Pins GetBySide(string side, Pins pins)
        {
            var rotationEnum = (FlatTriSide)Enum.Parse(typeof(FlatTriSide), side);
            switch (rotationEnum)
            {
                case FlatTriSide.Right:
                    return pins;
                case FlatTriSide.Down:
                    return pins.Shift(1);
                case FlatTriSide.Left:
                    return pins.Shift(2);
            }
            return null;
        }

        /// <summary>
        /// Both cells are read at the same side index dir, in line with GetNeighbourSideNumber.
        /// Pin1 pairs with the neighbour's Pin2 and vice versa, and PinM pairs with PinM. Each
        /// match also needs SameColorAs on that pin pair. PinStates are only set to true, so they
        /// must be cleared beforehand.
        /// </summary>
        public void CheckNeighbour(PuzzleCell c, int dir, PuzzleCell puzzleCell)
        {
            PinSide myPinSide = _cell.Pins.sides[dir];
            PinSide pinSide = puzzleCell.Pins.sides[dir];
            if (myPinSide.Pin1 && pinSide.Pin2 && _cell.SameColorAs(puzzleCell, dir, "1", "2"))
                _cell.PinStates.sides[dir].Pin1 = true;

            if (myPinSide.Pin2 && pinSide.Pin1 && _cell.SameColorAs(puzzleCell, dir, "2", "1"))
                _cell.PinStates.sides[dir].Pin2 = true;

            if (myPinSide.PinM && pinSide.PinM && _cell.SameColorAs(puzzleCell, dir, "M", "M"))
                _cell.PinStates.sides[dir].PinM = true;
        }
    }

    public partial class FlatTriGridBehaviour : GridSetup<FlatTriPoint>, IGridSetup
    {
        public GridForm form;
        public int side;
        public int width;
        public int height;

        public FlatTriGridBehaviour(FlatTriGrid<PuzzleCell> grid, IMap3D<FlatTriPoint> map) : base(grid, map)
        {
        }

        protected override int SideNumber { get { return 3; } }

        protected override List<string> AvailableRotations
        {
            get
            {
                return new List<string>
               {
                   Assets.Scripts.Side.Right.ToString(),
                   Assets.Scripts.Side.Down.ToString(),
                   Assets.Scripts.Side.Left.ToString()
               };
            }
        }

        public override JsonPuzzleParts Parts
        {
            get { return Singleton<Main>.Instance.TriParts; }
        }

        protected override Pins GetBySide(string side, Pins pins)
        {
            return FlatTriCellBehaviour.GetBySide(side, pins);
        }

        /// <summary>
        /// Side n faces side n of the neighbour, so side 2 pairs with side 2, unlike the hex grid's
        /// opposite-side rule.
        /// </summary>
        protected override int GetNeighbourSideNumber(int sideNumber)
        {
            return sideNumber;
        }

        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public int FormSide { get { return side; } }
        public GridForm Form { get { return form; } }
        public GridShape GridShape { get { return GridShape.Triangle; } }

        public Type ShapeEnumType { get { return typeof(FlatTriShape); } }

        public Type SideEnumType { get { return typeof(FlatTriSide); } }

        public bool CheckConnections(Action callback)
        {
            //go through all cells
            foreach (var point in grid)
            {
                //set  false to check again
                PuzzleCell cell = grid[point];
                cell.IsConnected = false;
                cell.PinStates.Clear();

                //get 3 neighbors
                var neighbours = GetNeighbours(point);
                // Neighbours are indexed by side, so neighbours[i] is tested against side i.
                if (grid.Contains(neighbours[0]))
                    cell.CheckNeighbour(0, grid[neighbours[0]]);

                if (grid.Contains(neighbours[1]))
                    cell.CheckNeighbour(1, grid[neighbours[1]]);

                if (grid.Contains(neighbours[2]))
                    cell.CheckNeighbour(2, grid[neighbours[2]]);

                // Sprites are refreshed only after all three sides are tested, so they show the
                // new pin states.
                cell.View.UpdatePinSprites(cell);

                if (cell.IsPinsConnected())
                    cell.IsConnected = true;
            }
            //if all connected callback
            if (IsAllConnected)
            {
                callback();
                return true;
            }
            return false;
        }

        #region Only in Generator
        /// <summary>
        /// Stops at the first cell whose part has a sprite pin name missing from the cell's
        /// colours: that cell is logged and highlighted, and the early return skips every later
        /// cell. Success is logged only when every cell passes, which includes an empty grid.
        /// </summary>
        public void CheckColorsInEditor()
        {
            var isAllIn = true;
            ForEachCell((PuzzleCell cell) =>
            {
                if (!isAllIn)
                    return;
                var part = cell.PuzzlePart;
                isAllIn = part.partSprites.All(sprite => cell.Colors.Keys.Contains(sprite.pinName));
                if (!isAllIn)
                {
                    Debug.Log("Check colors: Failure");
                    cell.HighlightOn = true;
                }
            });
            if (isAllIn) Debug.Log("Check colors: Success");
        }
        protected override List<FlatTriPoint> GetNeighbours(FlatTriPoint point)
        {
            FlatTriPoint n0;
            FlatTriPoint n1;
            FlatTriPoint n2;

            if (point.I == 0)
            {
                n0 = point.MoveBy(new FlatTriPoint(0, 0, 1));
                n1 = point.MoveBy(new FlatTriPoint(0, -1, 1));
                n2 = point.MoveBy(new FlatTriPoint(-1, 0, 1));
            }
            else
            {
                n0 = point.MoveBy(new FlatTriPoint(0, 0, -1));
                n1 = point.MoveBy(new FlatTriPoint(0, 1, -1));
                n2 = point.MoveBy(new FlatTriPoint(1, 0, -1));
            }

            return new List<FlatTriPoint> { n0, n1, n2 };
        }
        public override IGridSetup BuildGrid(GameObject root)
        {
            return Views.CreateFlatTriGrid(root, scale, 3, 4, 5, GridForm.Hexagon);
        }

        public void ForEachCellXY(Action<PuzzleCell, int, int> action)
        {
            foreach (var point in grid)
                action(grid[point], point.X, point.Y);
        }

        public void GenerateAngle30()
        {
            // Pairs a symmetry map from S with the points to fill, here only points with X at most
            // 1; GenerateHorizontalHalf does the same with Y at most 1.
            Generate(S.HexSymMap, grid.Where(point => point.X <= 1), false, 11);
        }
        public void GenerateHalf()
        {
            // Only points that are keys of HalfSymMap are passed.
            Generate(S.HalfSymMap, grid.Where(point => S.HalfSymMap.ContainsKey(point)), false, 11);
        }
        public void GenerateHorizontalHalf()
        {
            Generate(S.HorSymMap, grid.Where(point => point.Y <= 1), false, 11);
        }
        public void GenerateAll()
        {
            // No symmetry map is given, and every point is passed.
            Generate(null, grid.Where(point => true), false, 24);
        }
        public void GenerateAllWithKeys()
        {
            // Only cells whose Shape is "None" are passed for generation, and the cells with any
            // other shape go in as a separate list.
            Generate(null, grid.WhereCell(cell => cell.Shape == "None"), false, 48, grid.WhereCell(cell => cell.Shape != "None").ToList());
        }
        public void OpenColorPaleteInEditor()
        {
            Singleton<Main>.Instance.colorPalete.SetActive(true);
        }

        public void CloseColorPaleteInEditor()
        {
            Singleton<Main>.Instance.colorPalete.SetActive(false);
        }
        #endregion

        #region Only in Constructor 
        /// <summary>
        /// Colours one cell per call, the one at index count in grid order, then recurses with
        /// count + 1 until count reaches the number of points. A grid of 24 points thus ends with a
        /// call at count 24 that returns at once. Whenever paintedSet is empty, every cell's
        /// colours are cleared first, which resets the grid on a run that starts with a new set.
        /// Each sprite of the cell's part gets a random colour; a sprite already painted is
        /// skipped, and otherwise the colour spreads along each pin the sprite covers.
        /// </summary>
        public void Paint(Dictionary<string, ShapeColor> paintedSet, int count)
        {
            if (count >= grid.ToList().Count)
                return;
            if (paintedSet.IsEmpty())
                foreach (var item in grid)
                {
                    grid[item].Colors.Clear();
                }
            var point = grid.ToList()[count];
            var cell = grid[point];
            for (var i = 0; i < cell.Behaviour.Parts.dictionary[cell.Shape].partSprites.Count; i++)
            {
                var shapeColor = (ShapeColor)Random.Range(0, 3); // number of colors 0-2, 3 excluded
                var spriteKey = cell.Behaviour.Parts.dictionary[cell.Shape].partSprites[i].pinName;
                if (!SetColors(paintedSet, spriteKey, point, cell, shapeColor))
                    continue;
                var connectedPins = cell.GetPinsBySpriteKey(spriteKey);
                foreach (var s in connectedPins)
                    ContinuePainting(paintedSet, s, point, shapeColor);
            }
            Paint(paintedSet, count + 1);
        }
        void ContinuePainting(Dictionary<string, ShapeColor> paintedSet, string testPin, FlatTriPoint point, ShapeColor shapeColor)
        {
            // The first character of testPin is a side letter whose position in sidesLetters is
            // the side number. The second character is the pin on that side. The neighbour across
            // that side is then read at the same side number, following the triangle pairing.
            var sideNumber = PuzzleCell.sidesLetters.ToList().IndexOf(testPin[0].ToString());
            var neighbour = GetNeighbours(point)[sideNumber];
            if (!grid.Contains(neighbour))
                return;
            var neighbourCell = grid[neighbour];
            string spriteKey = neighbourCell.Pins.sides[sideNumber].GetReflectiveSpriteKey(testPin[1].ToString());
            // SetColors refuses keys already painted, which ends the spread and keeps it from
            // cycling between cells.
            if (!SetColors(paintedSet, spriteKey, neighbour, neighbourCell, shapeColor))
                return;
            // A key containing "-" covers two pins, so painting continues from whichever of its
            // pins is not rPinName, the one just entered.
            if (spriteKey.Contains("-"))
            {
                string rPinName = testPin[0] + neighbourCell.Pins.sides[sideNumber].GetReflectivePinName(testPin[1].ToString());
                var strings = neighbourCell.GetPinsBySpriteKey(spriteKey);
                var otherPin = strings.First(s => !s.Equals(rPinName));
                Debug.Log("paint other end: " + otherPin);
                ContinuePainting(paintedSet, otherPin, neighbour, shapeColor);
            }
        }

        /// <summary>
        /// Paints a sprite only once per RotationKey of sprite key and point; a repeat returns
        /// false and changes nothing. Otherwise the colour goes into both the cell and the shared
        /// set, and the cell's sprites are redrawn.
        /// </summary>
        static bool SetColors(Dictionary<string, ShapeColor> paintedSet, string spriteKey, FlatTriPoint point, PuzzleCell cell, ShapeColor shapeColor)
        {
            if (paintedSet.ContainsKey(RotationKey(spriteKey, point)))
                return false;
            cell.Colors.Add(spriteKey, shapeColor);
            paintedSet.Add(RotationKey(spriteKey, point), shapeColor);
            cell.View.UpdatePinSprites(cell);
            return true;
        }
        #endregion
    }
}
