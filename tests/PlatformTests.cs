/*
 * Runs whole game sessions through Game on the android, editor and webgl platforms, driving them
 * with the same click, item and key commands a player would use. Each session checks purchases,
 * cloud save and the WebGL server save by reading the save object, the log, the screen text and
 * the files under the session's data folder. A second Game given the first one's data folder sees
 * what the first left behind, which is how persistence is tested. The test hooks
 * GoogleIAB.AnswerPaidInTests and WebPage.PayInTests turn a refused payment into a paid one.
 */
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Controllers.Platform;
using Newtonsoft.Json.Linq;
using Player;
using Prime31;
using Xunit;

namespace Tests
{
    /// <summary>The purchase paths, cloud save and WebGL.</summary>
    public class PlatformTests
    {
        [Fact]
        public void AndroidBillingGrantsNothingUnpaidAndAPaidLotOnce()
        {
            // The save already lists the google_auth_ask event. An android session without it
            // opens with the sign-in dialog, as the third test shows.
            var ask = "{\"events\":[\"google_auth_ask\"]}";
            using (var game = new Game(platform: "android", save: ask))
            {
                // Lot 1 is hints_10, per the logged failure, and lot 3 is the one expected to
                // remove ads. Unpaid, neither changes the save: hints stay at the fresh save's 3.
                game.Do("click TitleView.Play", "click LevelsView.OpenShopView", "item ShopView.Lots 1", "item ShopView.Lots 3");
                Assert.Contains("Purchase failed: unpaid: hints_10", game.Log);
                Assert.Equal(3, game.Save.hints);
                Assert.False(game.Save.adsRemoved);
            }
            using (var game = new Game(platform: "android", save: ask))
            {
                // With payment answered as paid, the same clicks give 3 + 10 = 13 hints. That
                // count shows on the shop screen and is written to save/save.json.
                GoogleIAB.AnswerPaidInTests(true);
                var screen = game.Do("click TitleView.Play", "click LevelsView.OpenShopView", "item ShopView.Lots 1", "item ShopView.Lots 3", "screen");
                Assert.Equal(13, game.Save.hints);
                Assert.True(game.Save.adsRemoved);
                Assert.Contains("ShopView.HintsNumber: 13", screen);
                Assert.Contains("\"hints\":13", File.ReadAllText(Path.Combine(game.Data, "save", "save.json")));
            }
        }

        [Fact]
        public void TheEditorPlatformGrantsThroughTheAndroidCompletion()
        {
            using (var game = new Game())
            {
                // The editor session runs OtherPlatform, yet a WinEditorPlatform purchase of
                // hints_50 still lands in the save: 3 + 50 = 53.
                Assert.IsType<OtherPlatform>(Platf.Inst);
                new WinEditorPlatform().purchaseProduct("hints_50");
                Assert.Equal(53, game.Save.hints);
                Assert.Equal("$1", new WinEditorPlatform().GetPriceTextByLot(S.ShopLots[0]));
            }
        }

        [Fact]
        public void AndroidAsksToSignInOnceAndTheCloudDialogTurnsCloudSaveOnAndOff()
        {
            string data;
            using (var game = new Game(platform: "android"))
            {
                data = game.Data;
                Assert.Contains("RateUsView.OkText: Sign in", game.Screen());
                // Cancelling the sign-in prompt leaves cloud save off, and the second session on
                // the same data no longer shows the prompt.
                game.Do("click RateUsView.Cancel");
                Assert.False(game.Save.isCloudSaveEnabled);
            }
            using (var game = new Game(platform: "android", data: data))
            {
                Assert.DoesNotContain("[RateUsView]", game.Screen());
                var screen = game.Do("click TitleView.CloudSave", "screen");
                Assert.Contains("RateUsView.Text: Cloud save: off", screen);
                // Confirming the cloud dialog turns cloud save on and signs in. Solving level 1-1
                // afterwards is expected to put its key into cloud/save.json.
                screen = game.Do("click RateUsView.Ok", "screen");
                Assert.True(game.Save.isCloudSaveEnabled);
                Assert.Contains("TitleView.IsCloudSaveOn: True", screen);
                Assert.Contains("[play games] signed in", game.Log);
                game.Do("click TitleView.Play", "click PacksView.Pack1", "item LevelsView.Levels 1");
                game.Solve();
                Assert.Contains("\"1-1\"", File.ReadAllText(Path.Combine(data, "cloud", "save.json")));
            }
        }

        [Fact]
        public void ABetterCloudCopyIsOfferedAndItsCancelOverwritesIt()
        {
            var local = "{\"events\":[\"google_auth_ask\"],\"isCloudSaveEnabled\":true,\"completed\":{" + Game.Completed(1, 1) + "}}";
            // The cloud copy carries 7 hints and a different Completed list from the local one,
            // and the game is expected to offer it.
            var cloud = "{\"isCloudSaveEnabled\":true,\"hints\":7,\"completed\":{" + Game.Completed(1, 2) + "}}";
            foreach (var useCloud in new[] {true, false})
            {
                // Each branch gets a fresh data folder holding the cloud file, so the two choices
                // do not see each other's writes.
                var data = Game.NewFolder();
                Directory.CreateDirectory(Path.Combine(data, "cloud"));
                File.WriteAllText(Path.Combine(data, "cloud", "save.json"), cloud);
                using (var game = new Game(platform: "android", data: data, save: local))
                {
                    Assert.Contains("RateUsView.Text: The cloud holds a save", game.Screen());
                    if (useCloud)
                    {
                        game.Do("click RateUsView.Ok");
                        Assert.Equal(7, game.Save.hints);
                        Assert.Contains("\"hints\":7", File.ReadAllText(Path.Combine(data, "save", "save.json")));
                        continue;
                    }
                    // Cancelling the offer asks whether to overwrite the cloud. After Ok, the
                    // cloud file's completed map holds a single entry, the local copy's.
                    Assert.Contains("RateUsView.Title: Overwrite the cloud save?", game.Do("click RateUsView.Cancel", "screen"));
                    game.Do("click RateUsView.Ok");
                    Assert.Single((JObject) JObject.Parse(File.ReadAllText(Path.Combine(data, "cloud", "save.json")))["completed"]);
                }
            }
        }

        [Fact]
        public void WebGLKeepsTheSaveOnTheServerWithANewVersionEachTime()
        {
            string data;
            using (var game = new Game(platform: "webgl"))
            {
                data = game.Data;
                // The first webgl session finds no save on the server and starts in Russian.
                Assert.Contains("No save on server", game.Log);
                Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
                game.OpenLevel(1, 1);
                game.Solve();
                Assert.Equal(3, (int) Stored(data)["version"]);
                Assert.Equal(JTokenType.Null, JObject.Parse((string) Stored(data)["json"])["lastLevelPlayedCellIndexes"].Type);
                // Sharing stores one file under server/files and posts from the page to a local
                // address. The shop purchase afterwards is refused as unpaid, so hints stay at 3.
                game.Do("click WinView.Next", "click BoardView.Share");
                Assert.Single(Directory.GetFiles(Path.Combine(data, "server", "files")));
                Assert.Contains("[page] Unity_MakePost http://127.0.0.1:", game.Log);
                game.Do("click BoardView.Shop", "item ShopView.Lots 1");
                Assert.Contains("[page] payment refused: unpaid", game.Log);
                Assert.Equal(3, game.Save.hints);
            }
            using (var game = new Game(platform: "webgl", data: data))
            {
                Assert.True(game.Save.completed.ContainsKey("1-1"));
                // Opening the already completed level and leaving it twice shows no WIN.
                Assert.DoesNotContain("WIN", game.Do("click TitleView.Play", "click PacksView.Pack1", "item LevelsView.Levels 1", "key Escape", "key Escape"));
                WebPage.PayInTests();
                Assert.Contains("ShopView.HintsNumber: 13", game.Do("click LevelsView.OpenShopView", "item ShopView.Lots 1", "screen"));
                Assert.Equal(13, game.Save.hints);
                var stored = Stored(data);
                // Worked number: the server record is forced to version 100. The next store,
                // triggered by the free lot, tries version 5 and is refused because 5 is not newer
                // than 100.
                stored["version"] = 100;
                File.WriteAllText(Path.Combine(data, "server", "player1.json"), stored.ToString());
                game.Do("click ShopView.Free");
                Assert.Contains("error: version 5 is not newer than 100", game.Log);
            }
            // A reply with an error and no save in it is a new player's too.
            File.WriteAllText(Path.Combine(data, "server", "player1.json"), "{\"version\":0,\"error\":\"no save\"}");
            using (var game = new Game(platform: "webgl", data: data))
            {
                // After that error reply the session starts with no completed levels and stores
                // version 1.
                Assert.Empty(game.Save.completed);
                Assert.Equal(1, (int) Stored(data)["version"]);
            }
        }

        /// <summary>
        /// Reads player1.json afresh on each call, so it always reflects the latest server write.
        /// </summary>
        private static JObject Stored(string data) => JObject.Parse(File.ReadAllText(Path.Combine(data, "server", "player1.json")));
    }
}
