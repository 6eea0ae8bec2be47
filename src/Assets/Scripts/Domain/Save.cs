using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// The player's progress, kept as save.json under Application.persistentDataPath (and on the
    /// platform's cloud or server). Completed levels are keyed by Main.LevelName, "pack-level".
    /// </summary>
    public class Save
    {
        public const string GoogleAuthAskEvent = "google_auth_ask";
        public static readonly TimeSpan FreeLotPeriod = TimeSpan.FromHours(24);

        public List<string> events = new List<string>();
        public Dictionary<string, LevelState> completed = new Dictionary<string, LevelState>();
        public int gamesPlayed;
        public int hints = 3;
        public bool isCloudSaveEnabled;
        public bool adsRemoved;
        public int version;
        public DateTime lastTimeGotFreeDate = new DateTime(2000, 1, 1);
        public string lastLevelPlayed;
        public List<int> lastLevelPlayedCellIndexes;
        public List<int> lastLevelFixedCellIndexes;

        [JsonIgnore]
        public TimeSpan FreeLotWait => lastTimeGotFreeDate + FreeLotPeriod - DateTime.Now;

        [JsonIgnore]
        public bool HasFree => FreeLotWait <= TimeSpan.Zero;

        /// <summary>The highest level number completed in any pack, 0 with none.</summary>
        [JsonIgnore]
        public int BiggestComplete => completed.Keys.Select(key => int.Parse(key.Split('-')[1])).DefaultIfEmpty(0).Max();

        public IEnumerable<string> GetCompletedOfPack(int pack) => completed.Keys.Where(key => key.StartsWith(pack + "-"));

        // The update to 60 levels tops up to 60 hints a player it found past level 6.
        public void IncTo60() => hints = Math.Max(hints, 60);

        // The update to 80 levels tops up to 80 hints a player it found past level 40.
        public void IncTo80() => hints = Math.Max(hints, 80);

        // The update to 120 levels tops up to 120 hints a player it found past level 60.
        public void IncTo120() => hints = Math.Max(hints, 120);

        // The update to 140 levels tops up to 140 hints a player it found past level 100.
        public void IncTo140() => hints = Math.Max(hints, 140);

        public void Commit() => Main.SaveGame(this, "save.json");

        public void AddGoogleAuthAskEvent()
        {
            if (!events.Contains(GoogleAuthAskEvent)) events.Add(GoogleAuthAskEvent);
        }
    }

    /// <summary>A completed level's entry.</summary>
    public class LevelState
    {
    }
}
