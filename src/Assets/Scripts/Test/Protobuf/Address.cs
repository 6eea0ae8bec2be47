/*
 * Declares protobuf-net contracts for a Person holding a nested Address. The ProtoMember numbers
 * are the wire field tags, so changing them breaks data that is already written.
 */
using ProtoBuf;

namespace Assets.Scripts.Test.Protobuf {
    [ProtoContract]
    class Address
    {
        [ProtoMember(1)]
        public string Line1 { get; set; }

        [ProtoMember(2)]
        public string Line2 { get; set; }
    }

    [ProtoContract]
    class Person
    {
        [ProtoMember(1)]
        public int Id { get; set; }
        
        [ProtoMember(2)]
        public string Name { get; set; }
        
        [ProtoMember(3)]
        public Address Address { get; set; }
    }
}
