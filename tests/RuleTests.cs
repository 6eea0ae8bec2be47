/*
 * Checks the rules beneath the game directly on its types: save loading and migration, counting
 * completed levels per pack, the free lot's wait, time formatting, and pin shifting, mirroring and
 * matching. Load points Application.persistentDataPath at a new folder for each call, so every
 * load reads its own save.json. One test drives an editor session to place facing and non-facing
 * pins on square, hexagon and triangle boards.
 */
using System;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.Utils;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules the game rests on: the save, its migrations, the free lot's wait and the pins.</summary>
    public class RuleTests
    {
        /// <summary>
        /// A null json writes no file at all, unlike "", which writes an empty one; the broken-save
        /// test covers both.
        /// </summary>
        private static Save Load(string json)
        {
            Application.persistentDataPath = Game.NewFolder();
            Directory.CreateDirectory(Application.persistentDataPath);
            if (json != null) File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.json"), json);
            return Main.LoadSave("save.json");
        }

        [Fact]
        public void AMigratedSaveIsNotMigratedAgainOnReload()
        {
            // The loaded save is changed to 5 hints and written back. The reload must keep 5, so
            // migration does not run a second time over the migrated file.
            var save = Load("{\"hints\":2}");
            save.hints = 5;
            save.SafeWriteToFile("save.json");
            Assert.Equal(5, Main.LoadSave("save.json").hints);
        }

        [Fact]
        public void AMissingOrBrokenSaveFileGivesAFreshSave()
        {
            foreach (var json in new[] {null, "{\"completed\": [", ""})
            {
                var save = Load(json);
                // A missing, truncated or empty file each yields a fresh save: 3 hints, no
                // completed levels and 4 events.
                Assert.Equal((3, 0, 4), (save.hints, save.completed.Count, save.events.Count));
            }
        }

        [Fact]
        public void CompletedLevelsAreCountedPerPack()
        {
            var save = new Save();
            // Keys are pack-level pairs. "11-2" must not count for pack 1 even though it starts
            // with "1". BiggestComplete is 30, the largest level number among the keys, taken from
            // "1-30".
            foreach (var key in new[] {"1-3", "1-30", "11-2", "2-5"}) save.completed.Add(key, new LevelState());
            Assert.Equal(new[] {"1-3", "1-30"}, save.GetCompletedOfPack(1));
            Assert.Single(save.GetCompletedOfPack(2));
            Assert.Equal(30, save.BiggestComplete);
        }

        [Fact]
        public void TheFreeLotWaitsItsPeriodAndTheWaitIsFormatted()
        {
            var save = new Save();
            Assert.True(save.HasFree);
            // The free lot is gone 23 hours after the last one and back 24 hours and one second
            // after it.
            save.lastTimeGotFreeDate = DateTime.Now.AddHours(-23);
            Assert.False(save.HasFree);
            save.lastTimeGotFreeDate = DateTime.Now.AddHours(-24).AddSeconds(-1);
            Assert.True(save.HasFree);

            Application.dataPath = Path.Combine(Game.Repo, "src", "Assets");
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            // Worked number: 90061.7 s is 86400 + 3600 + 60 + 1.7, so 1 day, 1 hour, 1 minute and
            // 1.7 s, shown as "1d 1h ". Likewise 3900 s is "1h 5m ", while 125 s keeps its seconds
            // and 245 s drops them.
            Assert.Equal("1d 1h ", TimeFormat.Format(90061.7));
            Assert.Equal("2m 5s", TimeFormat.Format(125));
            Assert.Equal("1h 5m ", TimeFormat.Format(3900));
            Assert.Equal("4m ", TimeFormat.Format(245));
        }

        /// <summary>
        /// Builds pins for a shape with the given number of sides, with only one side set. Sprite1
        /// is "key" only when pin 1 is present.
        /// </summary>
        private static Pins OnSide(int sides, int side, bool pin1, bool pin2 = false, bool pinM = false)
        {
            var pins = new Pins(sides);
            pins.sides[side] = new PinSide {Pin1 = pin1, Pin2 = pin2, PinM = pinM, Sprite1 = pin1 ? "key" : null};
            return pins;
        }

        /// <summary>
        /// Writes each pin as its side index followed by 1, 2 or M, joined by commas, skipping
        /// empty sides. For example, pin 1 on side 1 is "11".
        /// </summary>
        private static string Where(Pins pins) =>
            string.Join(",", pins.sides.Select((s, i) => (s.Pin1 ? i + "1" : "") + (s.Pin2 ? i + "2" : "") + (s.PinM ? i + "M" : "")).Where(s => s != ""));

        [Fact]
        public void ShiftsTurnThePinsAndMirrorsSwapSidesAndPins()
        {
            var pins = OnSide(4, 0, true);
            // Each call starts from the pin on side 0, which holds only if Shift and the mirrors
            // return new Pins and leave pins unchanged. Mirroring moves a side and also swaps pin
            // 1 into pin 2: on four sides LR sends side 0 to side 2, and UD sends side 1 to side
            // 3.
            Assert.Equal("11", Where(pins.Shift(1)));
            Assert.Equal("key", pins.Shift(3).sides[3].Sprite1);
            Assert.Equal("22", Where(pins.MirorLR()));
            Assert.Equal("32", Where(OnSide(4, 1, true).MirorUD()));
            Assert.Equal(Where(OnSide(4, 1, true).MirorUD()), Where(OnSide(4, 1, true).MirrorBySide("Down")));
            // On three sides, a middle pin on side 1 stays put when mirrored by "Right". On six
            // sides, MirorLR6(0) sends side 0 to side 4, and MirorLR6(1) sends side 5 to side 1.
            Assert.Equal("1M", Where(OnSide(3, 1, false, false, true).MirrorBySide("Right")));
            Assert.Equal("42", Where(OnSide(6, 0, true).MirorLR6(0)));
            Assert.Equal("12", Where(OnSide(6, 5, true).MirorLR6(1)));
            // The sprite key travels with its pin, moving from Sprite1 to Sprite2.
            Assert.Equal("key", pins.MirorLR().sides[2].Sprite2);
            Assert.Equal(new[] {"R1"}, pins.sides[0].GetPinsBySpriteKey("R", "key"));
            Assert.Equal("key", pins.sides[0].GetReflectiveSpriteKey("2"));

            // IsEqualTo pairs pin 1 with pin 2, so two sides each holding only pin 1 do not match.
            Assert.True(new PinSide {Pin1 = true, PinM = true}.IsEqualTo(new PinSide {Pin2 = true, PinM = true}));
            Assert.False(new PinSide {Pin1 = true}.IsEqualTo(new PinSide {Pin1 = true}));
        }

        [Fact]
        public void PinsMeetOnlyFacingEachOtherOnEveryBoard()
        {
            using (var game = new Game(scene: "Editor"))
            {
                // Each row gives a shape, the first cell and its side, the second cell and a side
                // that faces the first, and finally a side that does not.
                foreach (var board in new[]
                {
                    new[] {"Square", "0,0", "Right", "1,0", "Left", "Up"},
                    new[] {"Hexagon", "0,0", "Right", "1,0", "Up", "H"},
                    new[] {"Triangle", "0,0,0", "Right", "0,0,1", "Right", "Down"},
                })
                {
                    game.Do("combo GridShapeComboBox " + board[0], "combo SizeComboBox 2x1");
                    game.Do("tap " + board[1], "combo ComboBox Stub", "combo SideComboBox " + board[2]);
                    game.Do("tap " + board[3], "combo ComboBox Stub", "combo SideComboBox " + board[4], "tap " + board[3]);
                    var cells = Game.Main.gridSetup.GetCells();
                    Assert.True(cells.All(c => c.IsConnected), board[0]);
                    // Turning the second Stub to the non-facing side is expected to leave both
                    // Stubs unconnected.
                    game.Do("tap " + board[3], "combo SideComboBox " + board[5], "tap " + board[3]);
                    Assert.Equal(2, cells.Count(c => c.Shape == "Stub" && !c.IsConnected));
                }
            }
        }
    }
}
