/*
 * Drives the level editor through the Game harness, which starts a fresh session in the Editor
 * scene and runs typed commands such as tap, combo, key and click. Each test reads results back
 * from the shared Game.Main singleton, mainly its gridSetup cells and loaded pack, and from the
 * text printed by the screen command. The saving test writes packs into the test's own data
 * folder, then starts a second Game on that folder to play what was saved. Pack reads the binary
 * pack back with protobuf-net to check exactly what was written.
 */
using System.IO;
using System.Linq;
using Assets.Scripts;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using Xunit;

namespace Tests
{
    /// <summary>The level editor, in the Editor scene.</summary>
    public class EditorTests
    {
        /// <summary>
        /// Keeps the text after the first "board:" marker of the screen dump; if the marker is
        /// missing, Split gives one element and index 1 throws.
        /// </summary>
        private static string Board(Game game) => game.Screen().Split("board:")[1];

        /// <summary>
        /// Reads the pack from Assets/Resources under this test's data folder, which Game copies
        /// from the repository at start and saves then overwrite; number 1 opens
        /// levels-1.json.bin.bytes.
        /// </summary>
        private static JsonLevelsPack Pack(Game game, int number)
        {
            using (var file = File.OpenRead(Path.Combine(game.Assets, "Resources", "levels-" + number + ".json.bin.bytes")))
                return Serializer.Deserialize<JsonLevelsPack>(file);
        }

        [Fact]
        public void TheEditorShowsALevelInSolutionOrderAndLoadsByNumber()
        {
            using (var game = new Game(scene: "Editor"))
            {
                Assert.Contains("editor: Level #1", game.Screen());
                // Do returns only what these three commands printed, so this dump is the one taken
                // after Load.
                var screen = game.Do("input InputField 5", "click EditorPanelView.Load", "screen");
                Assert.Contains("editor: Level #5", screen);
                // Level 5 is index 4 of the zero-based list; the board must list the stored cells'
                // shapes in their stored order, not a shuffled one.
                Assert.Equal(Game.Main.pack.levels[4].cells.Select(c => c.shape), Game.Main.gridSetup.GetCells().Select(c => c.Shape));
                Assert.All(Game.Main.gridSetup.GetCells(), cell => Assert.True(cell.IsConnected));
            }
        }

        [Fact]
        public void TheWidgetsKeysAndRightClickEditTheHighlightedCell()
        {
            using (var game = new Game(scene: "Editor"))
            {
                Assert.Contains("save disabled", game.Screen());
                // The same cell object is read after each edit below, so every assert sees its
                // live state.
                var cell = Game.Main.gridSetup.GetCells()[0];
                // The tap highlights cell 0,0, and the widgets then act on that highlighted cell.
                game.Do("tap 0,0", "combo ComboBox Cross", "combo SideComboBox Down", "combo ModeComboBox Rotatable", "toggle Toggle on");
                Assert.Equal(("Cross", "Down", Mode.Rotatable, true, true), (cell.Shape, cell.Side, cell.Mode, cell.IsMirrored, cell.HighlightOn));
                Assert.Contains("save enabled", game.Screen());
                // A right click moves the side from Down, set above, to Left.
                game.Do("rclick 0,0");
                Assert.Equal("Left", cell.Side);
                // After C and F the cell carries two colours, and its mode has gone from Rotatable
                // to Fixed.
                game.Do("key C", "key F");
                Assert.Equal(2, cell.Colors.Count);
                Assert.Equal(Mode.Fixed, cell.Mode);
                game.Do("key Delete");
                Assert.Equal("None", cell.Shape);
                // L restores the cell from the loaded level, so its shape matches stored level 1,
                // cell 0.
                game.Do("key L");
                Assert.Equal(Game.Main.pack.levels[0].cells[0].shape, cell.Shape);
                // Shift+Delete clears every cell, leaving shape None with side Right.
                game.Do("key LeftShift+Delete");
                Assert.All(Game.Main.gridSetup.GetCells(), c => Assert.Equal("None Right", c.Shape + " " + c.Side));
            }
        }

        [Fact]
        public void TheSizeListKeepsTheCellsAndTheGridWidgetsRebuildTheBoard()
        {
            using (var game = new Game(scene: "Editor"))
            {
                // Records name, shape and side of each cell before the resize, to find the
                // survivors by name afterwards.
                var kept = Game.Main.gridSetup.GetCells().Select(c => c.name + c.Shape + c.Side).ToList();
                game.Do("combo SizeComboBox 3x3");
                var cells = Game.Main.gridSetup.GetCells();
                Assert.Equal(9, cells.Count);
                // A cell counts as kept when some recorded string starts with its name; those
                // cells must keep shape and side, in their old order.
                Assert.Equal(kept, cells.Where(c => kept.Any(k => k.StartsWith(c.name))).Select(c => c.name + c.Shape + c.Side));
                Assert.All(cells.Where(c => c.name.Contains("2")), c => Assert.Equal("None", c.Shape));

                // Changing the grid shape to Hexagon keeps the 3x3 size, so the count stays 9.
                game.Do("combo GridShapeComboBox Hexagon");
                Assert.Equal((GridShape.Hexagon, 9), (Game.Main.gridSetup.GridShape, Game.Main.gridSetup.GetCells().Count));
                // A hexagon of side 2 holds 3·2·1+1 = 7 hexes.
                game.Do("dropdown SideDropdown 2");
                Assert.Equal(7, Game.Main.gridSetup.GetCells().Count);
                game.Do("combo GridShapeComboBox Triangle");
                Assert.Equal(18, Game.Main.gridSetup.GetCells().Count);
                // A hexagon of triangles with side 3 holds 6·3·3 = 54 triangles.
                game.Do("dropdown GridFormDropdown Hexagon", "dropdown SideDropdown 3");
                Assert.Equal((GridForm.Hexagon, 3, 54), (Game.Main.gridSetup.Form, Game.Main.gridSetup.FormSide, Game.Main.gridSetup.GetCells().Count));
            }
        }

        [Fact]
        public void ADoubleClickOpensThePartsThatFitAndAChoiceSetsTheShape()
        {
            using (var game = new Game(scene: "Editor"))
            {
                var first = Game.Main.gridSetup.GetCells()[0].Shape;
                foreach (var cell in Game.Main.gridSetup.GetCells().Take(3))
                {
                    // Takes the list after the "parts:" marker, drops the rest of the marker's own
                    // line, then trims lines and drops blank ones.
                    var parts = game.Do("dblclick " + Game.Plain(cell.name), "screen").Split("parts:")[1].Split('\n').Skip(1).Select(line => line.Trim()).Where(line => line != "").ToList();
                    // Only parts that fit the cell are listed, so fewer than the whole parts
                    // dictionary.
                    Assert.True(parts.Count < Game.Main.Parts.dictionary.Count);
                    // Prefers a part whose line does not name the cell's current shape between
                    // spaces, falling back to the first part.
                    var other = parts.FirstOrDefault(line => !line.Contains(" " + cell.Shape + " ")) ?? parts[0];
                    // Taps the part by its label up to and including the first ')', in the same
                    // plain form as cell names.
                    game.Do("tap " + Game.Plain(other.Substring(0, other.IndexOf(')') + 1)));
                    // The third space-separated word of a part line is the shape it sets.
                    Assert.Equal(other.Split(' ')[2], cell.Shape);
                    Assert.Contains("board:", game.Screen());
                }
                Assert.NotEqual(first, Game.Main.gridSetup.GetCells()[0].Shape);
            }
        }

        [Fact]
        public void GeneratePaintAndThePaletteMakeAConnectedColouredBoard()
        {
            using (var game = new Game(scene: "Editor"))
            {
                // Seeding Unity's random makes Generate's boards repeat from run to run.
                UnityEngine.Random.InitState(3);
                game.Do("combo GridShapeComboBox Triangle", "dropdown GridFormDropdown Hexagon", "dropdown SideDropdown 2");
                // Triangle cells take three coordinates, hence taps such as 0,0,0 below.
                var cells = Game.Main.gridSetup.GetCells();
                var forks = 0;
                for (var i = 0; i < 10; i++)
                {
                    // Triangle pins meet only in one colour, so Paint must carry a colour through all of a fork.
                    if (game.Do("click EditorPanelView.Generate").Contains("FAILED")) continue;
                    game.Do("click EditorPanelView.Paint", "tap 0,0,0");
                    // Each cell must be connected and hold one colour per sprite of its part.
                    Assert.All(cells, c => Assert.True(c.IsConnected && c.Colors.Count == c.PuzzlePart.partSprites.Count));
                    forks += cells.Count(c => c.Shape == "Fork");
                }
                // At least one Fork across the ten boards, so the colour-through-a-fork case was
                // exercised.
                Assert.True(forks > 0);

                // The double click opens the palette; both colours are set to Yellow and applied
                // to cell (0, 0, 0).
                game.Do("dblclick 0,0,0", "dropdown Color1Dropdown Yellow", "dropdown Color2Dropdown Yellow", "click EditorPanelView.ApplyColor");
                Assert.Equal(ShapeColor.Yellow, cells[cells.FindIndex(c => c.name == "(0, 0, 0)")].Colors.Values.First());
                Assert.Contains("board:", game.Screen());

                game.Do("combo GridShapeComboBox Hexagon", "dropdown SideDropdown 1");
                // A 5x5 rectangle holds 25 hexes, and a hexagon of side 3 holds 3·3·2+1 = 19.
                foreach (var (board, count) in new[] {("combo SizeComboBox 5x5", 25), ("dropdown SideDropdown 3", 19)})
                {
                    game.Do(board);
                    Assert.Equal(count, Game.Main.gridSetup.GetCells().Count);
                    // Unlike the triangle boards above, every one of these ten seeds must generate
                    // without FAILED.
                    for (var seed = 0; seed < 10; seed++)
                    {
                        UnityEngine.Random.InitState(seed);
                        Assert.DoesNotContain("FAILED", game.Do("click EditorPanelView.Generate", "tap 0,0"));
                        Assert.All(Game.Main.gridSetup.GetCells(), c => Assert.True(c.IsConnected));
                    }
                }
            }
        }

        [Fact]
        public void SavingAppendsOrReplacesAndTheGamePlaysTheSavedLevel()
        {
            // Kept outside the first Game so the second one starts on the same folder and reads
            // what was saved.
            string data;
            using (var game = new Game(scene: "Editor"))
            {
                data = game.Data;
                UnityEngine.Random.InitState(1);
                // Edits cell 0,0 and saves it as a new level, appended after the 30 already in
                // pack 1.
                game.Do("tap 0,0", "key F", "tap 0,0", "combo SaveComboBox As new", "click EditorPanelView.SaveNew");
                var level = Pack(game, 1).levels[30];
                Assert.Equal(Mode.Fixed, level.cells[0].mode);
                // The saved puzzle order starts with index 0 at slot 0.
                Assert.Equal(0, level.puzzleCellsIndexes[0]);
                // Saving also raises pack 1's count in json-meta.json to 31 and writes a JSON copy
                // under save.
                Assert.Equal(31, (int) JObject.Parse(File.ReadAllText(Path.Combine(game.Assets, "Resources", "json-meta.json")))["levelsInPackCounts"]["1"]);
                Assert.Equal(31, JObject.Parse(File.ReadAllText(Path.Combine(data, "save", "levels-1.json")))["levels"].Count());

                // Loads level 29, resizes it to 2x1 and saves over #29 rather than appending.
                game.Do("input InputField 29", "click EditorPanelView.Load", "combo SizeComboBox 2x1", "combo SaveComboBox As #", "click EditorPanelView.SaveNew");
                var triangles = Pack(game, 1).levels[28];
                // The count stays 31, so the save replaced index 28 in place.
                Assert.Equal(31, Pack(game, 1).levels.Count);
                // Each slot's stored cell must have the same isFlipped as the cell the puzzle
                // order puts there.
                Assert.All(Enumerable.Range(0, triangles.cells.Count), i => Assert.Equal(triangles.cells[i].isFlipped, triangles.cells[triangles.puzzleCellsIndexes[i]].isFlipped));

                Assert.Contains("Saved solution as 29", game.Do("rclick 0,0,0", "menu SaveAsSolution"));
                // Saving as solution leaves the level with no puzzle order.
                Assert.Null(Pack(game, 1).levels[28].puzzleCellsIndexes);
                Assert.Contains("You can't save puzzle in Editor", game.Do("menu SaveAsPuzzle"));
            }
            // A Main-scene start on the "editor" platform, with the data folder the editor wrote.
            using (var game = new Game(data: data, platform: "editor"))
            {
                game.OpenLevel(1, 31);
                Assert.Equal(Mode.Fixed, Game.Main.gridSetup.GetCells()[0].Mode);
                var cells = Game.Main.gridSetup.GetCells();
                var shuffled = Pack(game, 1).levels[30].puzzleCellsIndexes;
                // Swapping cells 1 and 2 changes the layout before it is saved as the puzzle for
                // level 31.
                Assert.Contains("Saved puzzle as 31", game.Do("drag " + Game.Plain(cells[1].name) + " " + Game.Plain(cells[2].name), "menu SaveAsPuzzle"));
                var order = Game.Main.gridSetup.GetPuzzleCellIndexes(Game.Main.jsonLevel);
                Assert.NotEqual(shuffled, order);
                // The new order is written to both the binary pack and the JSON copy.
                Assert.Equal(order, Pack(game, 1).levels[30].puzzleCellsIndexes);
                Assert.Equal(order, JObject.Parse(File.ReadAllText(Path.Combine(data, "save", "levels-1.json")))["levels"][30]["puzzleCellsIndexes"].Select(i => (int) i));
                game.Solve();
                Assert.Contains("WIN", game.Log);
                game.Do("menu LoadPuzzle");
                // LoadPuzzle lays the cells out in the saved order.
                Assert.Equal(order.Select(i => Game.Main.jsonLevel.cells[i].shape), Game.Main.gridSetup.GetCells().Select(c => c.Shape));
                game.Do("click WinView.Next", "click BoardView.Shop", "item ShopView.Lots 1");
                Assert.Equal(3, game.Save.hints);
            }
        }
    }
}
