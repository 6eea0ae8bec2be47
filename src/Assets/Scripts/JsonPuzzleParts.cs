/*
 * A protobuf-serializable dictionary of puzzle parts keyed by string, stored as field 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Assets.Scripts {
    [ProtoContract]
    public class JsonPuzzleParts {
        [ProtoMember(1)]
        public Dictionary<string, JsonPuzzlePart> dictionary = new Dictionary<string, JsonPuzzlePart>();
    }
}
