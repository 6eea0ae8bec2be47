using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// The pins of one side: two off-centre pins in clockwise order and a middle one. Across a
    /// shared edge a Pin1 faces the other side's Pin2. On triangles each pin also names the sprite
    /// (its pinName key) that carries it.
    /// </summary>
    public class PinSide
    {
        public bool Pin1;
        public bool Pin2;
        public bool PinM;
        public string Sprite1;
        public string Sprite2;
        public string SpriteM;

        /// <summary>Pins are tokens such as "R1"; spriteKeys maps a token to its sprite key, or is null.</summary>
        public void SetPins(List<string> pins, Dictionary<string, string> spriteKeys, string sideLetter)
        {
            Pin1 = pins.Any(p => p.EndsWith("1"));
            Pin2 = pins.Any(p => p.EndsWith("2"));
            PinM = pins.Any(p => p.EndsWith("M"));
            Sprite1 = SpriteOf(spriteKeys, sideLetter, "1");
            Sprite2 = SpriteOf(spriteKeys, sideLetter, "2");
            SpriteM = SpriteOf(spriteKeys, sideLetter, "M");
        }

        private static string SpriteOf(Dictionary<string, string> spriteKeys, string sideLetter, string pin) =>
            spriteKeys != null && spriteKeys.ContainsKey(sideLetter + pin) ? spriteKeys[sideLetter + pin] : null;

        /// <summary>True when the two sides meet: each pin faces a pin of the other side.</summary>
        public bool IsEqualTo(PinSide other) => Pin1 == other.Pin2 && Pin2 == other.Pin1 && PinM == other.PinM;

        public List<string> GetPinsBySpriteKey(string sideLetter, string spriteKey)
        {
            var result = new List<string>();
            if (Pin1 && Sprite1 == spriteKey) result.Add(sideLetter + "1");
            if (Pin2 && Sprite2 == spriteKey) result.Add(sideLetter + "2");
            if (PinM && SpriteM == spriteKey) result.Add(sideLetter + "M");
            return result;
        }

        /// <summary>The sprite key of this side's pin that faces the other side's pin named pinName.</summary>
        public string GetReflectiveSpriteKey(string pinName)
        {
            switch (GetReflectivePinName(pinName))
            {
                case "1":
                    return Sprite1;
                case "2":
                    return Sprite2;
                default:
                    return SpriteM;
            }
        }

        public string GetReflectivePinName(string pinName) => pinName == "1" ? "2" : pinName == "2" ? "1" : "M";

        internal PinSide Copy(bool reflected) => new PinSide
        {
            Pin1 = reflected ? Pin2 : Pin1,
            Pin2 = reflected ? Pin1 : Pin2,
            PinM = PinM,
            Sprite1 = reflected ? Sprite2 : Sprite1,
            Sprite2 = reflected ? Sprite1 : Sprite2,
            SpriteM = SpriteM,
        };
    }

    /// <summary>
    /// A cell's pins, side i at the cell's i-th side clockwise from Right. Shifts and mirrors give
    /// new Pins and leave this one as it is.
    /// </summary>
    public class Pins
    {
        public PinSide[] sides;

        public Pins(int sideNumber)
        {
            sides = Enumerable.Range(0, sideNumber).Select(i => new PinSide()).ToArray();
        }

        public void Clear()
        {
            for (var i = 0; i < sides.Length; i++) sides[i] = new PinSide();
        }

        /// <summary>Turns the pins clockwise by n sides: side i moves to side i + n.</summary>
        public Pins Shift(int n) => Move(i => i + n, false);

        /// <summary>Mirrors across the vertical axis of a square or triangle: Right and Left swap.</summary>
        public Pins MirorLR() => Move(i => 2 - i, true);

        /// <summary>Mirrors a square across its horizontal axis: Down and Up swap.</summary>
        public Pins MirorUD() => Move(i => -i, true);

        /// <summary>Mirrors a hexagon turned by n sides across its turned vertical axis.</summary>
        public Pins MirorLR6(int n) => Move(i => 4 - i + 2 * n, true);

        /// <summary>Mirrors a square or triangle turned to side across its turned vertical axis.</summary>
        public Pins MirrorBySide(string side)
        {
            var n = (int) Enum.Parse(typeof(FlatHexSide), side);
            return Move(i => 2 - i + 2 * n, true);
        }

        private Pins Move(Func<int, int> to, bool reflected)
        {
            var count = sides.Length;
            var result = new Pins(count);
            for (var i = 0; i < count; i++) result.sides[((to(i) % count) + count) % count] = sides[i].Copy(reflected);
            return result;
        }
    }
}
