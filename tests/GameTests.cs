/*
 * Plays the game in the Main scene through the Game harness, each test on a fresh start, many of
 * them seeded with a save JSON that Game writes to save/save.json. Commands go in as text, and
 * results come back from the screen dump, the captured log with its sound, ads and WIN lines, and
 * the Main singleton's save and board. Tests that restart keep one data folder, so the second Game
 * reads what the first one wrote.
 */
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The game on the default platform, played through the Main scene.</summary>
    public class GameTests
    {
        [Fact]
        public void StartLoadsTheSaveWithItsMigrationsAndShowsTheTitle()
        {
            // A save with only level 1-7 completed and 2 hints.
            using (var game = new Game(save: "{\"completed\":{\"1-7\":{}},\"hints\":2}"))
            {
                Assert.Contains("[TitleView]", game.Screen());
                // The four migration events are recorded in this order, and the hints end at 60.
                Assert.Equal(new[] {"incTo60", "incTo80", "incTo120", "incTo140"}, game.Save.events);
                Assert.Equal(60, game.Save.hints);
                Assert.Contains("[ads] banner shown", game.Log);
            }
        }

        [Fact]
        public void PacksShowTheirCountsAndOpenAtTheirThresholds()
        {
            // Completed builds entries "1-1":{} up to "1-29":{}, so pack 1 has 29 done and pack 2
            // all 30.
            var save = "{\"completed\":{" + Game.Completed(1, 29) + "," + Game.Completed(2, 30) + "}}";
            using (var game = new Game(save: save))
            {
                var screen = game.Do("click TitleView.Play", "click PacksView.Pack2", "click PacksView.Pack3", "screen");
                Assert.Contains("PacksView.Pack1Status: 29/30", screen);
                Assert.Contains("PacksView.Pack2LockStatus: 29/30", screen);
                // The pack 3 lock shows 29+30 = 59 of the 60 it needs.
                Assert.Contains("PacksView.Pack3LockStatus: 59/60", screen);
                // Below the thresholds neither pack is opened, so no open_pack event is saved.
                Assert.DoesNotContain("open_pack", string.Join(",", game.Save.events));
            }
            // Now pack 1 is full too, giving 60 done and reaching both thresholds.
            save = "{\"completed\":{" + Game.Completed(1, 30) + "," + Game.Completed(2, 30) + "}}";
            using (var game = new Game(save: save))
            {
                var screen = game.Do("click TitleView.Play", "click PacksView.Pack2", "click PacksView.Pack3", "screen");
                Assert.Contains("open_pack2", game.Save.events);
                Assert.Contains("open_pack3", game.Save.events);
                Assert.DoesNotContain("IsPack2Open", screen);
                // A further click on pack 3 opens its level list and sets loadPack to 3.
                Assert.Contains("[LevelsView]", game.Do("click PacksView.Pack3", "screen"));
                Assert.Equal(3, Game.Main.loadPack);
            }
            // On WebGL the packs' own layout is shown, and its pack 3 lock is the one that fades.
            var data = Game.NewFolder();
            Directory.CreateDirectory(Path.Combine(data, "server"));
            // On webgl the save comes from server/player1.json, a record with version 1 and the
            // save text under "json".
            File.WriteAllText(Path.Combine(data, "server", "player1.json"), new JObject {["version"] = 1, ["json"] = save}.ToString());
            using (var game = new Game(platform: "webgl", data: data))
            {
                game.Do("click TitleView.Play");
                // The lock image is found by its hierarchy path before the click so its colour can
                // be read after.
                var lockImage = UnityEngine.GameObject.Find("tk2dRoot/UI/PacksView/WebGLVersion/Button3/Lock").GetComponent<UnityEngine.UI.Image>();
                game.Do("click PacksView.Pack3");
                // The fade ends with the lock fully transparent.
                Assert.Equal(0, lockImage.color.a);
            }
        }

        [Fact]
        public void LevelsMarkTheCompletedOnesAndOpenTheChosenBoard()
        {
            using (var game = new Game(save: "{\"completed\":{\"1-2\":{}}}"))
            {
                var screen = game.Do("click TitleView.Play", "click PacksView.Pack1", "screen");
                // The newline right after "1. 1" shows that level 1 carries no completed mark.
                Assert.Contains("1. 1\n", screen);
                Assert.Contains("2. 2 (completed)", screen);
                screen = game.Do("item LevelsView.Levels 5", "screen");
                Assert.Contains("BoardView.LevelName: 1-5", screen);
                // Opening level 1-5 saves one cell index for each of its cells.
                Assert.Equal(Game.Main.pack.levels[4].cells.Count, game.Save.lastLevelPlayedCellIndexes.Count);
            }
        }

        [Fact]
        public void SwapsAreKeptAndASolvedBoardWinsOnce()
        {
            using (var game = new Game())
            {
                game.OpenLevel(1, 10);
                var cells = Game.Main.gridSetup.GetCells();
                var a = cells[0];
                var b = cells.Last();
                // Captured before the drag, then compared crossed, so the two shapes must have
                // traded places.
                var shapes = (a.Shape, b.Shape);
                game.Do("drag " + Game.Plain(a.name) + " " + Game.Plain(b.name));
                Assert.Equal(shapes, (b.Shape, a.Shape));
                // The save keeps the board's current order after the swap, ready for resuming.
                Assert.Equal(Game.Main.gridSetup.GetPuzzleCellIndexes(Game.Main.jsonLevel), game.Save.lastLevelPlayedCellIndexes);

                var log = game.Solve();
                // Exactly one WIN line, so solving wins once even though Solve makes many drags.
                Assert.Single(log.Split('\n'), line => line == "WIN");
                Assert.Contains("[WinView]", game.Screen());
                Assert.True(game.Save.completed.ContainsKey("1-10"));
                Assert.Equal(1, game.Save.gamesPlayed);
            }
        }

        [Fact]
        public void FixedCellsAndTrianglesOfTheOtherWayCannotBeSwapped()
        {
            using (var game = new Game())
            {
                game.OpenLevel(1, 29);
                var cells = Game.Main.gridSetup.GetCells();
                var up = cells.First(c => !c.IsFlatTriFlipped);
                // Chosen with a different shape so that any swap would show in the comparison.
                var down = cells.First(c => c.IsFlatTriFlipped && c.Shape != up.Shape);
                var before = (up.Shape, up.Side, down.Shape, down.Side);
                game.Do("drag " + Game.Plain(up.name) + " " + Game.Plain(down.name));
                Assert.Equal(before, (up.Shape, up.Side, down.Shape, down.Side));

                // A hint on cells[0] fixes a cell, giving a Fixed cell to test against.
                game.Do("click BoardView.Hint", "tap " + Game.Plain(cells[0].name));
                var fixedCell = cells.First(c => c.Mode == Mode.Fixed);
                // The double negation compares flips plainly: the other cell faces the same way as
                // the fixed one, so only Fixed can block the swap.
                var other = cells.First(c => c.Mode != Mode.Fixed && !c.IsFlatTriFlipped == !fixedCell.IsFlatTriFlipped && c.Shape != fixedCell.Shape);
                before = (fixedCell.Shape, fixedCell.Side, other.Shape, other.Side);
                game.Do("drag " + Game.Plain(other.name) + " " + Game.Plain(fixedCell.name));
                Assert.Equal(before, (fixedCell.Shape, fixedCell.Side, other.Shape, other.Side));
            }
        }

        [Fact]
        public void TheLastLevelPlayedResumesAsItWasLeft()
        {
            // Both outlive the first Game so the second start can compare with them.
            string data, layout;
            using (var game = new Game())
            {
                data = game.Data;
                game.OpenLevel(1, 16);
                var cells = Game.Main.gridSetup.GetCells();
                // A swap and a hint change the layout and fix a cell before the game ends.
                game.Do("drag " + Game.Plain(cells[1].name) + " " + Game.Plain(cells[2].name), "click BoardView.Hint", "tap " + Game.Plain(cells[3].name));
                // The board text after the marker, compared with the restart's board.
                layout = game.Do("screen").Split("board:")[1];
            }
            using (var game = new Game(data: data))
            {
                game.OpenLevel(1, 16);
                Assert.Equal(layout, game.Screen().Split("board:")[1]);
                game.Do("click BoardView.Restart");
                // Restart drops the hint's Fixed mark along with the layout.
                Assert.DoesNotContain("Fixed", game.Screen().Split("board:")[1]);
            }
        }

        [Fact]
        public void NextOpensTheNextLevelUntilThePackEnds()
        {
            // These events open packs 2 and 3 without completing any levels.
            using (var game = new Game(save: "{\"events\":[\"open_pack2\",\"open_pack3\"]}"))
            {
                game.OpenLevel(3, 9);
                game.Solve();
                Assert.Contains("BoardView.LevelName: 3-10", game.Do("click WinView.Next", "screen"));
                game.Solve();
                // In this data pack 3 ends at level 10, so Next reports No such level and the win
                // screen stays.
                var after = game.Do("click WinView.Next", "screen");
                Assert.Contains("No such level", after);
                Assert.Contains("[WinView]", after);
            }
        }

        [Fact]
        public void AHintPutsTheChosenCellRightAndFixesIt()
        {
            using (var game = new Game())
            {
                game.OpenLevel(1, 20);
                var cells = Game.Main.gridSetup.GetCells();
                // A misplaced cell: its jsonCell is not the stored cell at its own index.
                var cell = cells.First(c => c.jsonCell != Game.Main.jsonLevel.cells[cells.IndexOf(c)]);
                var json = cell.jsonCell;
                Assert.Contains("BoardView.IsHintActive: True", game.Do("click BoardView.Hint", "screen"));
                game.Do("tap " + Game.Plain(cell.name));
                // The cell in the slot where the stored level keeps that jsonCell.
                var right = cells[Game.Main.jsonLevel.cells.IndexOf(json)];
                // The hint moved that very object into its right slot and fixed it there.
                Assert.Same(json, right.jsonCell);
                Assert.Equal(Mode.Fixed, right.Mode);
                // One hint spent leaves 2, in the save and on the shop label.
                Assert.Equal(2, game.Save.hints);
                Assert.Contains("ShopView.HintsNumber: 2", game.Screen());
            }
        }

        [Fact]
        public void TheShopGivesTheFreeLotThenShowsTheWaitThatAVideoShortens()
        {
            using (var game = new Game())
            {
                var screen = game.Do("click TitleView.Play", "click LevelsView.OpenShopView", "screen");
                Assert.Contains("1. 10 hints $0.99", screen);
                Assert.Contains("3. No ads $1.99", screen);
                // No Skip button until the free lot has been taken and the wait starts.
                Assert.DoesNotContain("ShopView/Skip", screen);
                screen = game.Do("item ShopView.Lots 1", "click ShopView.Free", "screen");
                Assert.Equal(4, game.Save.hints);
                Assert.Contains("ShopView.FreeWait: 23h 59m", screen);
                // Skip plays a rewarded video and takes two hours off the wait, from 23h 59m to
                // 21h 59m.
                Assert.Contains("ShopView.FreeWait: 21h 59m", game.Do("click ShopView/Skip", "screen"));
                Assert.Contains("[ads] rewarded video watched", game.Log);
            }
        }

        [Fact]
        public void BackGoesAsEachScreenSaysAndPopupsStopTheBoard()
        {
            using (var game = new Game())
            {
                game.OpenLevel(1, 20);
                var cells = Game.Main.gridSetup.GetCells();
                var drag = "drag " + Game.Plain(cells[0].name) + " " + Game.Plain(cells[1].name);
                var before = cells[0].Shape + cells[0].Side;
                // While the pause popup is up the drag does nothing, and the same holds under the
                // shop below.
                Assert.Contains("[PauseView]", game.Do("click BoardView.Pause", drag, "screen"));
                // Escape closes only the top popup, the shop, leaving the pause popup open.
                game.Do("click BoardView.Shop", drag, "key Escape");
                Assert.Equal(before, cells[0].Shape + cells[0].Side);
                Assert.Contains("[PauseView]", game.Screen());
                Assert.DoesNotContain("[ShopView]", game.Screen());
                // Each further Escape goes back one screen: off the pause, then levels, packs and
                // title.
                Assert.DoesNotContain("[PauseView]", game.Do("key Escape", "screen"));
                Assert.Contains("[LevelsView]", game.Do("key Escape", "screen"));
                Assert.Contains("[PacksView]", game.Do("key Escape", "screen"));
                Assert.Contains("[TitleView]", game.Do("key Escape", "screen"));
                Assert.DoesNotContain("board:", game.Screen());
            }
        }

        [Fact]
        public void SoundsPlayByNameAndTheLanguageFollowsTheSystem()
        {
            using (var game = new Game(language: "Russian"))
            {
                // Counts "[sound] click" lines in what OpenLevel printed: a split into n pieces
                // means n−1 clicks, here 2.
                Assert.Equal(2, game.OpenLevel(1, 1).Split("[sound] click").Length - 1);
                game.Solve();
                Assert.Contains("[sound] MAGIC_SPELL_Flyby_Whoosh_Airy_Pad_stereo at 0.7", game.Log);
                Assert.Contains("[sound] wood_click at 1", game.Log);
                Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
                var shop = game.Do("click WinView.Next", "click BoardView.Shop", "screen");
                // The shop text is in Russian, as the system language asked.
                Assert.Contains("подсказок", shop);
                Assert.Equal(2, shop.Split("[sound] click").Length - 1);
            }
            using (var game = new Game(language: "German"))
            {
                // German is not taken up here, so the game stays in English.
                Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
            }
            using (var game = new Game(scene: "Editor", language: "Russian"))
            {
                // The Editor scene stays English even when the system asks for Russian.
                Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
            }
        }
    }
}
