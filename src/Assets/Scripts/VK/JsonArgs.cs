/*
 * A plain data holder for upload, player and service settings.
 */
using JsonFx.Json;

namespace Assets.Scripts.VK {
    public class JsonArgs {
		public string uploadUrl;
        public bool isQuestion;
        public string playerId;
        public string serviceUrl;
    }
}
