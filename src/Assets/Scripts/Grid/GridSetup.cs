/*
 * Holds one puzzle board as a grid of PuzzleCell values, with a map from world positions to grid
 * points. It handles highlight and connection queries and converts cells to and from JsonCell. It
 * can also fill the board at random: for each base point it narrows the candidate parts and their
 * rotations to those that put no pin on an open border side and match the pins of neighbours
 * already placed, then picks a part and rotation at random. A per-call dictionary of allowed
 * rotations, keyed by part and point, is shared by all the filter steps of that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Grid
{
    public abstract class GridSetup<TPoint> where TPoint : IGridPoint<TPoint>
    {
        public GameObject root;
        /**
         * a 'scale' that all derived classes have
         */
        public float scale = 0.5f; 

        protected readonly IGrid<PuzzleCell, TPoint> grid;
        private readonly IMap3D<TPoint> map;
        /// <summary>
        /// Null until SaveAsJsonDictionary runs, and FillWithSaved does nothing before that. It is
        /// shared by the boards of one point type, so a rebuilt board takes back the old one's cells.
        /// </summary>
        private static Dictionary<TPoint, JsonCell> savedCells;

        protected GridSetup(IGrid<PuzzleCell, TPoint> grid, IMap3D<TPoint> map)
        {
            this.grid = grid;
            this.map = map;
        }

        public bool HasAnyHighlight { get { return grid.WhereCell(cell => cell.HighlightOn).Any(); } }
        /// <summary>
        /// First throws InvalidOperationException when no cell is highlighted, so check
        /// HasAnyHighlight before reading this.
        /// </summary>
        public PuzzleCell FirstHighlightedCell { get { return grid[grid.First(point => grid[point].HighlightOn)]; } }
        public bool IsAllConnected { get { return grid.All(point => grid[point].IsConnected); } }

        public List<int> GetPuzzleCellIndexes(JsonLevel level)
        {
            // Gives one index per grid cell, in grid enumeration order, or -1 for a cell whose
            // jsonCell is not in level.cells.
            return grid.Select(point => grid[point].jsonCell).Select(cell => level.cells.IndexOf(cell)).ToList();
        }

        public List<int> GetFixedCellIndexes(JsonLevel level)
        {
            return grid.Select(point => grid[point]).Where(cell => cell.Mode == Mode.Fixed).Select(cell =>
            {
                return level.cells.IndexOf(cell.jsonCell);
            }).ToList();
        }

        /// <summary>
        /// The mapped point is checked against the grid, so call this before GetCell when a
        /// position may lie off the board.
        /// </summary>
        public bool Contains(Vector3 worldPosition)
        {
            var point = map[worldPosition];

            return grid.Contains(point);
        }

        public TPoint GetPoint(Vector3 worldPosition)
        {
            return map[worldPosition];
        }

        public PuzzleCell GetCell(Vector3 worldPosition)
        {
            var point = GetPoint(worldPosition);

            return grid[point];
        }

        public void HiglightOff()
        {
            var points = grid.Where(rectPoint => grid[rectPoint].HighlightOn);

            foreach (var point in points)
            {
                grid[point].HighlightOn = false;
            }
        }

        public void ForEachCell(Action<PuzzleCell> action)
        {
            foreach (var point in grid)
            {
                action(grid[point]);
            }
        }

        public PuzzleCell GetCellByFlatIndex(int index)
        {
            var count = 0;

            // The predicate counts every cell it is asked about, so the cell at enumeration
            // position index is returned, and default for a negative or too large index.
            return grid.Select(rectPoint => grid[rectPoint]).FirstOrDefault(cell => count++ == index);
        }

        public void Reset()
        {
            // Only shape, side, mirroring and mode are reset; colours and jsonCell keep their
            // values.
            grid.Apply(cell =>
            {
                cell.Shape = "None";
                cell.Side = "Right";
                cell.IsMirrored = false;
                cell.Mode = Mode.Normal;
            });
        }

        public List<JsonCell> ToJsonCells()
        {
            return grid.Select(point => ToJsonCell(point)).ToList();
        }

        
        public void SaveAsJsonDictionary()
        {
            savedCells = grid.ToDictionary(point => point, point => ToJsonCell(point));
        }

        /// <summary>
        /// Builds a new JsonCell from the cell's current state, with each colour cast to int in
        /// colorMap.
        /// </summary>
        private JsonCell ToJsonCell(TPoint point)
        {
            var cell = grid[point];

            return new JsonCell
            {
                shape = cell.Shape,
                side = cell.Side,
                mode = cell.Mode,
                colorMap = cell.Colors.ToDictionary(pair => pair.Key, pair => (int)pair.Value),
                isFlipped = cell.IsFlatTriFlipped,
                isMirrored = cell.IsMirrored,
            };
        }

        public void FillWithSaved()
        {
            if (savedCells == null) return;

            // Only points present both on this grid and in the saved snapshot are filled; other
            // cells keep their current state.
            grid.Where(savedCells.ContainsKey).ToList()
                .ForEach(point => FillWithJsonCell(grid[point], savedCells[point]));
        }

        public void FillWithJsonCell(PuzzleCell cell, JsonCell tpl)
        {
            // The template becomes the cell's jsonCell, which is what GetPuzzleCellIndexes later
            // looks up in a level.
            cell.jsonCell = tpl;
            cell.Shape = tpl.shape;
            cell.Side = tpl.side;
            cell.Mode = tpl.mode;
            cell.SetColors(tpl.colorMap);
            cell.IsMirrored = tpl.isMirrored;
        }

        public List<PuzzleCell> GetCells()
        {
            return grid.Select(point => grid[point]).ToList();
        }

        public void DisableNeighbourPinSprites(Vector3 worldPosition)
        {
            var puzzleCell = GetCell(worldPosition);

            // The cell under the position is cleared first, then each neighbour that lies on the
            // grid.
            puzzleCell.View.DisableAllPinSprites(puzzleCell);

            var points = GetNeighbours(GetPoint(worldPosition));

            for (var i = 0; i < points.Count; i++)
            {
                if (!grid.Contains(points[i])) continue;
                var cell = grid[points[i]];
                cell.View.DisableAllPinSprites(cell);
            }
        }

        /// <summary>
        /// Fills basePoints in order, and each placed point becomes a constraint for the later
        /// ones. Passing alreadyOnBoardCells makes existing cells act as placed neighbours, and
        /// that list is also extended in place.
        /// </summary>
        protected void Generate(Dictionary<TPoint, TPoint> symMap,
            IEnumerable<TPoint> basePoints,
            bool filterNone = false,
            int limit = 11,
            List<TPoint> alreadyOnBoardCells = null)
        {
            var processedCells = alreadyOnBoardCells ?? new List<TPoint>();

            Debug.Log("processed: " + processedCells.Count);

            var possibleRotations = new Dictionary<string, List<string>>();

            var counter = 0;

            foreach (var point in basePoints)
            {
                // The check runs before the increment, so with the default limit of 11 the counter
                // values 0 through 11 pass and at most 12 points are filled.
                if (counter++ > limit) return;

                var filteredParts = FilterPartsForOnePoint(filterNone, point, possibleRotations, processedCells);

                if (filteredParts.IsEmpty())
                {
                    // Stopping here leaves the points filled so far on the board.
                    Debug.Log("FAILED to generate part");
                    return;
                }

                var randomPartPair = filteredParts.RandomItem();
                
                // The key is built from the chosen part and this point, so it finds the rotations
                // the filters left for exactly this pair.
                var rotationKey = RotationKey(randomPartPair, point);
                
                // A point with no border side and no placed neighbour went through no filter, so
                // its parts get every rotation here.
                AddAllRotationsIfMissing(possibleRotations, rotationKey);

                Debug.Log("key: " + rotationKey + " rotations: " + possibleRotations[rotationKey].ListToString());
                
                var rotation = possibleRotations[rotationKey]
                    .RandomItem();

                
                // A rotation string names a side with an optional trailing plus for mirroring, so
                // a rotation "Left+" gives Side "Left" and IsMirrored true.
                grid[point].Shape = randomPartPair.Key;
                grid[point].Side = rotation.Replace("+", string.Empty);
                grid[point].IsMirrored = rotation.EndsWith("+");
                
                ApplySymmetry(symMap, point, randomPartPair.Key, rotation);
                
                // Adding the point here is what lets FilterPartsForOnePoint treat it as a placed
                // neighbour for later points.
                processedCells.Add(point);
            }
        }

        /// <summary>
        /// The key relies on the point's ToString to keep points apart, so two distinct points must
        /// not print alike.
        /// </summary>
        protected static string RotationKey(string puzzlePartKey, TPoint point) 
            => puzzlePartKey + "_point_" + point;

        private static string RotationKey(KeyValuePair<string, JsonPuzzlePart> pair, TPoint point)
            => RotationKey(pair.Key, point);

        private void AddAllRotationsIfMissing(Dictionary<string, List<string>> possibleRotations, string rotationKey)
        {
            if (!possibleRotations.ContainsKey(rotationKey))
            {
                // This stores the AvailableRotations instance itself, and later removals mutate
                // it, so each derived property returns a new list.
                possibleRotations.Add(rotationKey, AvailableRotations);
            }
        }

        public void NarrowBuild(ConstructorGrid constructorGrid)
        {
            var possibleRotations = new Dictionary<string, List<string>>();

            var filteredParts = FilterPartsByHighlighted(possibleRotations);

            // The filter above reads this board before the constructor grid's cells are despawned
            // and its setup is rebuilt.
            Views.DespawnPuzzleCells(constructorGrid.transform);

            constructorGrid.gridSetup = BuildGrid(constructorGrid.gameObject);
            
            // When no part fits the highlighted cell, the constructor is offered every part key.
            if (filteredParts.IsEmpty())
            {
                constructorGrid.Build(Parts.dictionary.Keys.ToList());
            }
            else
            {
                constructorGrid.Build(filteredParts.Select(pair => pair.Key).ToList());
            }
        }

        /// <summary>
        /// Treats every cell whose shape is not "None" as placed and only considers parts with
        /// pins. It needs a highlighted cell, because First throws otherwise.
        /// </summary>
        public List<KeyValuePair<string, JsonPuzzlePart>> FilterPartsByHighlighted(
            Dictionary<string, List<string>> possibleRotations)
        {
            return FilterPartsForOnePoint(true, grid.First(p => grid[p].HighlightOn), possibleRotations,
                grid.Where(point => !grid[point].Shape.Equals("None")).ToList());
        }

        private List<KeyValuePair<string, JsonPuzzlePart>> FilterPartsForOnePoint(
            bool filterNone,
            TPoint point,
            Dictionary<string, List<string>> possibleRotations,
            List<TPoint> processedCells)
        {
            var neighbourPoints = GetNeighbours(point);

            // Without filterNone the candidates are the first ten dictionary entries in
            // enumeration order; with it, every part whose pins string is not empty.
            var filteredParts = !filterNone
                ? Parts.dictionary.ToList().Take(10).ToList()
                : Parts.dictionary.ToList().Where(
                    pair => !string.IsNullOrEmpty(pair.Value.pins)).ToList();

            // A side whose neighbour point is off the grid is a border, so every rotation putting
            // a pin there is dropped.
            for (var i = 0; i < SideNumber; i++)
            {
                var neighbourPoint = neighbourPoints[i];

                if (grid.Contains(neighbourPoint)) continue;

                filteredParts = FilterBorder(filteredParts, point, possibleRotations, i);
            }

            // Neighbours on the grid that are not yet processed add no constraint.
            for (var i = 0; i < SideNumber; i++)
            {
                var neighbourPoint = neighbourPoints[i];

                if (grid.Contains(neighbourPoint) && processedCells.Contains(neighbourPoint))
                {
                    filteredParts = FilterByNeighbour(neighbourPoint, i, filteredParts, point, possibleRotations);
                }
            }

            return filteredParts;
        }

        private List<KeyValuePair<string, JsonPuzzlePart>> FilterBorder(
            List<KeyValuePair<string, JsonPuzzlePart>> filteredParts,
            TPoint point,
            Dictionary<string, List<string>> possibleRotations,
            int sideNumber)
        {
            filteredParts = filteredParts.Where(pair =>
            {
                var rotationKey = RotationKey(pair, point);

                AddAllRotationsIfMissing(possibleRotations, rotationKey);

                // The loop walks a copy because removing from a list while enumerating it throws.
                // The removals go into the shared list, so later sides of the same point narrow
                // the same rotations.
                var rotationsCopy = new List<string>(possibleRotations[rotationKey]);
                
                foreach (var rotation in rotationsCopy)
                {
                    // Each rotation rotates the part's own pins to its side and then mirrors them
                    // when it ends in a plus, so index sideNumber is the side facing that
                    // direction.
                    var pins = GetPinsByString(pair.Value.pins);
                    pins = GetBySide(rotation.Replace("+", string.Empty), pins);
                    pins = !rotation.EndsWith("+") ? pins : MirrorBySide(pins, rotation.Replace("+", string.Empty));
                    var side = pins.sides[sideNumber];
                    if (side.Pin1 || side.Pin2 || side.PinM)
                    {
                        possibleRotations[rotationKey].Remove(rotation);
                    }
                }

                // A part stays a candidate while at least one rotation survives for it at this
                // point.
                return !possibleRotations[rotationKey].IsEmpty();
            }).ToList();

            return filteredParts;
        }

        private List<KeyValuePair<string, JsonPuzzlePart>> FilterByNeighbour(
            TPoint neighbourPoint, int sideNumber,
            List<KeyValuePair<string, JsonPuzzlePart>> filteredParts,
            TPoint point,
            Dictionary<string, List<string>> possibleRotations)
        {
            var neighbour = grid[neighbourPoint];

            // The neighbour's facing side is its opposite side index, taken from its current pins.
            var pinsOnNeighbourSide = neighbour.Pins.sides[GetNeighbourSideNumber(sideNumber)];

            filteredParts = filteredParts.Where(pair =>
            {
                var rotationKey = RotationKey(pair, point);
                
                AddAllRotationsIfMissing(possibleRotations, rotationKey);

                var rotationsCopy = new List<string>(possibleRotations[rotationKey]);
                foreach (var rotation in rotationsCopy)
                {
                    var pins = GetPinsByString(pair.Value.pins);
                    pins = GetBySide(rotation.Replace("+", string.Empty), pins);
                    pins = !rotation.EndsWith("+") ? pins : MirrorBySide(pins, rotation.Replace("+", string.Empty));
                    var side = pins.sides[sideNumber];
                    if (!pinsOnNeighbourSide.IsEqualTo(side))
                    {
                        possibleRotations[rotationKey].Remove(rotation);
                    }
                }


                return !possibleRotations[rotationKey].IsEmpty();
            }).ToList();

            return filteredParts;
        }

        /// <summary>
        /// Returns empty Pins for a null or empty string. Dashes and commas both separate tokens,
        /// and each side gets the tokens starting with its letter in PuzzleCell.sidesLetters.
        /// </summary>
        private Pins GetPinsByString(string pinString)
        {
            var pins = new Pins(SideNumber);

            if (string.IsNullOrEmpty(pinString)) return pins;

            pinString = pinString.Replace('-', ',');
            var splitPins = pinString.Split(',');

            for (var i = 0; i < SideNumber; i++)
            {
                pins.sides[i].SetPins(
                    splitPins.Where(s => s.StartsWith(PuzzleCell.sidesLetters[i])).ToList(),
                    null,
                    null);
            }

            return pins;
        }

        private void ApplySymmetry(Dictionary<TPoint, TPoint> symMap, TPoint point, string shape, string rotation)
        {
            if (symMap == null) return;

            // Every point passed to Generate must be a key of symMap, or the indexer throws
            // KeyNotFoundException. The partner takes the side without the plus and keeps its own
            // mirror flag.
            grid[symMap[point]].Shape = GetSymShape(shape);
            grid[symMap[point]].Side = rotation.Replace("+", string.Empty);
        }

        private string GetSymShape(string shape)
        {
            return S.HexSymPartMap.ContainsKey(shape) ? S.HexSymPartMap[shape] : shape;
        }

        /// <summary>
        /// Must return at least SideNumber points indexed like pins.sides, because the filters
        /// match neighbour i to side i.
        /// </summary>
        protected abstract List<TPoint> GetNeighbours(TPoint point);
        protected abstract int SideNumber { get; }
        protected abstract List<string> AvailableRotations { get; }
        public abstract JsonPuzzleParts Parts { get; }
        protected abstract Pins GetBySide(string side, Pins pins);
        protected abstract int GetNeighbourSideNumber(int sideNumber);
        public abstract IGridSetup BuildGrid(GameObject root);
        protected abstract Pins MirrorBySide(Pins pins, string side);
    }
}
