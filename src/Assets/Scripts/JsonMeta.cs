/*
 * Maps each pack key to a level count, and LevelsTotal sums them, giving 0 when the map is empty.
 */
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;

namespace Assets.Scripts {
    public class JsonMeta {
        public Dictionary<string, int> levelsInPackCounts = new Dictionary<string, int>();

        public int LevelsTotal => levelsInPackCounts.Values.Sum();
    }
}
