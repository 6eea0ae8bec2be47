using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;

namespace Assets.Scripts
{
    /// <summary>
    /// A pack of levels: the game reads it as protobuf from Resources (levels-N.json.bin), the
    /// editor writes it both as protobuf and as JSON. Field numbers must stay fixed.
    /// </summary>
    [ProtoContract]
    public class JsonLevelsPack
    {
        [ProtoMember(1)]
        public List<JsonLevel> levels = new List<JsonLevel>();
    }

    [ProtoContract]
    public class JsonLevel
    {
        [ProtoMember(1)]
        public string name;

        [ProtoMember(2)]
        public int width;

        [ProtoMember(3)]
        public int height;

        [ProtoMember(4)]
        public int side;

        [ProtoMember(5)]
        public string colorMap;

        [ProtoMember(6)]
        public GridShape gridType;

        [ProtoMember(7)]
        public GridForm gridForm;

        /// <summary>The solution, one cell a slot in the grid's order.</summary>
        [ProtoMember(8)]
        public List<JsonCell> cells = new List<JsonCell>();

        /// <summary>For each slot, the index into cells of the cell the puzzle puts there; null until shuffled.</summary>
        [ProtoMember(9)]
        public List<int> puzzleCellsIndexes;

        /// <summary>"WxH", as the editor's size list writes sizes.</summary>
        [JsonIgnore]
        public string StringSize => width + "x" + height;
    }

    [ProtoContract]
    public class JsonCell
    {
        [ProtoMember(1)]
        public string shape;

        [ProtoMember(2)]
        public string side;

        [ProtoMember(3)]
        public Mode mode;

        /// <summary>Sprite key (pinName) to ShapeColor value.</summary>
        [ProtoMember(4)]
        public Dictionary<string, int> colorMap = new Dictionary<string, int>();

        [ProtoMember(5)]
        public bool isFlipped;

        [ProtoMember(6)]
        public bool isMirrored;
    }

    /// <summary>
    /// Pins are side letter and pin tokens such as "R1-D2,LM": a '-' joins the pins that one
    /// sprite carries.
    /// </summary>
    [ProtoContract]
    public class JsonPuzzlePart
    {
        [ProtoMember(1)]
        public string pins;

        [ProtoMember(2)]
        public List<JsonPartSprite> partSprites = new List<JsonPartSprite>();
    }

    [ProtoContract]
    public class JsonPartSprite
    {
        [ProtoMember(1)]
        public string name;

        [ProtoMember(2)]
        public string pinName;

        [ProtoMember(3)]
        public float posX;

        [ProtoMember(4)]
        public float posY;

        [ProtoMember(5)]
        public float posZ;

        [ProtoMember(6)]
        public float spriteScaleX;

        [ProtoMember(7)]
        public float spriteScaleY;

        [ProtoMember(8)]
        public float spriteRotationZ;
    }

    /// <summary>A lot of the shop: what it grants and its prices.</summary>
    public class ShopLot
    {
        public string productId;
        public int hints;
        public bool removesAds;
        public string priceText;
        public int vkPrice;
    }
}
