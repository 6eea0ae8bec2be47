/*
 * Models one puzzle cell. It holds shape, side, mirroring, background, mode and per-pin colors,
 * parses the shape's pin list into per-side Pins, and compares those with PinStates to tell
 * whether every pin is connected. Each property setter stores its value and then pushes it to the
 * ICellView, so View must be assigned before any setter runs. Init must run before UpdatePins,
 * because Init creates the Pins objects that UpdatePins fills. Rules that depend on the shape kind
 * come from ICellBehaviour, which supplies Pins, neighbour checks and the part definitions, and
 * color lookups rotate side indexes by the current Side before building sprite keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Assets.Scripts.View.CellView;
using DG.Tweening;
using Gamelogic;
using I2.Loc;
using UnityEngine;
// ReSharper disable InconsistentNaming

namespace Assets.Scripts
{
    public class PuzzleCell
    {
        /// <summary>
        /// Side letters by side index: triangle code uses only the first three, and the letters H
        /// and X serve sides 4 and 5. Pin strings begin with one of these letters, e.g. "R1" or
        /// "DM".
        /// </summary>
        public static readonly string[] sidesLetters = {"R", "D", "L", "U", "H", "X"};

        public ICellBehaviour Behaviour;


        /// <summary>
        /// Pins currently reached, set from outside; IsPinsConnected compares them with Pins.
        /// </summary>
        public Pins PinStates;

        public JsonCell jsonCell;

        private bool highlightOn;

        private bool isConnected;
        private bool isMirrored;
        private int sideNumber;

        private string shape = "None";
        private string side = "Right";

        #region fields

        private string bg = "Cube1";

        private string numberText;

        /// <summary>
        /// Pins parsed from the shape definition by UpdatePins and exposed as OriginalPins, while
        /// Pins goes through Behaviour and may differ.
        /// </summary>
        private Pins pins;
        private Mode mode;
        /// <summary>
        /// Sprite for each part key; keys containing '-' name curved sprites that join two pins.
        /// </summary>
        private Dictionary<string, tk2dSprite> sprites = new Dictionary<string, tk2dSprite>();

        private Dictionary<string, ShapeColor> colors = new Dictionary<string, ShapeColor>();

        #endregion

        public ICellView View { get; set; }

        public GameObject gameObject { get; set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        // Methods

        private void print(object obj)
        {
            MonoBehaviour.print(obj);
        }

        #region Properties 

        public Color Color { get; set; }

        public bool HighlightOn
        {
            get { return highlightOn; }
            set
            {
                highlightOn = value;
                View.UpdateHighlight(this);
            }
        }

        public bool IsMirrored
        {
            get { return isMirrored; }

            set
            {
                isMirrored = value;
                ApplySideRotation();

                View.UpdateStripes();
            }
        }

        /// <summary>
        /// Fixed and Rotatable cells cannot be dragged; every other mode can.
        /// </summary>
        public bool CantDrag
        {
            get { return mode == Mode.Fixed || mode == Mode.Rotatable; }
        }


        public string Shape
        {
            get { return shape; }
            set
            {
                shape = value;
                UpdatePins();
                View.UpdateShape(this);
                View.UpdateStripes();
            }
        }

        public string Side
        {
            get { return side; }
            set
            {
                side = value;
                ApplySideRotation();

                View.UpdateStripes();
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;

                View.ShowConnected(this);
            }
        }

        public string Bg
        {
            get { return bg; }
            set
            {
                bg = value;

                View.SetBg(this);
            }
        }

        public string NumberText
        {
            get { return numberText; }
            set
            {
                numberText = value;
                View.UpdateNumberText(numberText);
            }
        }


        public Mode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                View.ApplyMode(this);
            }
        }

        public Pins OriginalPins
        {
            get { return pins; }
        }

        public Pins Pins
        {
            get
            {
                return Behaviour.GetPins(this);
            }
        }

        #endregion


        /// <summary>
        /// Allocates PinStates and the parsed pins for the given side count; UpdatePins and
        /// SetValues index these objects, so this must come first.
        /// </summary>
        public void Init(int number)
        {
            sideNumber = number;
            PinStates = new Pins(number);
            pins = new Pins(number);
        }


        /// <summary>
        /// Pushes every stored value to the view in one pass, used after SetValues writes the
        /// backing fields without the per-property view updates.
        /// </summary>
        private void UpdatePresentation()
        {
            View.UpdateHighlight(this);
            View.UpdateShape(this);
            ApplySideRotation();
            View.ApplyMode(this);
            View.SetBg(this);
            View.UpdateStripes();
            View.ShowConnected(this);
        }

        public Dictionary<string, tk2dSprite> Sprites
        {
            get { return sprites; }
        }

        public JsonPuzzlePart PuzzlePart
        {
            get
            {
                return Behaviour.Parts.dictionary[Shape];
            }
        }

        private void ApplySideRotation()
        {
            View.ApplySideRotation(Side, IsMirrored);
        }


        public void CheckNeighbour(int dir, PuzzleCell puzzleCell)
        {
            Behaviour.CheckNeighbour(this, dir, puzzleCell);
        }

        /// <summary>
        /// Rebuilds pins from the shape's pin string. Dashes become commas, so a joined pair such
        /// as "R1-D2" yields "R1" and "D2", and each side then takes the strings starting with its
        /// letter. For triangles, each pin string is also mapped to the pinName of the first part
        /// sprite whose name contains it.
        /// </summary>
        public void UpdatePins()
        {
            pins.Clear();

            // Shape "None" leaves every side cleared.
            if (Shape == "None")
            {
                return;
            }

            string shapePins = Behaviour.Parts.dictionary[Shape].pins;
            shapePins = shapePins.Replace('-', ',');
            string[] pinStrings = shapePins.Split(',');

            for (int i = 0; i < SideNumber; i++)
            {
                pins.sides[i].SetPins(
                    pinStrings.Where(s => s.StartsWith(sidesLetters[i])).ToList(),
                    SideNumber != 3
                        ? null
                        : pinStrings.ToDictionary(s => s,
                            s =>
                            {
                                List<JsonPartSprite> list = Behaviour.Parts.dictionary[Shape].partSprites;
                                return list.First(sprite => sprite.pinName.Contains(s)).pinName;
                            }),
                    sidesLetters[i]);
            }
        }


        public void PrintPins()
        {
            string str = GetPinString(Pins, SideNumber);
            str += " state: ";
            str += GetPinString(PinStates, SideNumber);

            str += " " + IsPinsConnected();

            print(str);
        }

        private static string GetPinString(Pins p, int sideNumber)
        {
            string str = string.Empty;
            for (int i = 0; i < sideNumber; i++)
            {
                str = GetPinSideString(p, i, str);
            }
            return str;
        }

        private static string GetPinSideString(Pins p, int i, string str = "")
        {
            PinSide side = p.sides[i];
            if (side.Pin1)
            {
                str += sidesLetters[i] + "1,";
            }
            if (side.Pin2)
            {
                str += sidesLetters[i] + "2,";
            }
            if (side.PinM)
            {
                str += sidesLetters[i] + "M,";
            }
            return str;
        }

        /// <summary>
        /// Builds the text of Pins and PinStates in the same side and pin order, so equal strings
        /// mean the same pins are set. With no pins in either, both strings are empty and the
        /// result is true.
        /// </summary>
        public bool IsPinsConnected()
        {
            return GetPinString(Pins, SideNumber).Equals(GetPinString(PinStates, SideNumber));
        }


        /// <summary>
        /// Copies another cell's values; the colors dictionary is passed by reference, so both
        /// cells then share one instance.
        /// </summary>
        public void SetValues(PuzzleCell cell)
        {
            SetValues(cell.Side, cell.Shape, cell.IsMirrored, cell.jsonCell, cell.Bg, cell.Colors);
        }

        public void SetValues(string tmpSide, string tmpShape, bool tmpIsMirrored, JsonCell tmpJsonCell, string tmpBg,
            Dictionary<string, ShapeColor> tmpColors)
        {
            // Writes the backing fields directly so the view is not refreshed once per property;
            // shape is stored before UpdatePins reads it.
            side = tmpSide;
            isMirrored = tmpIsMirrored;
            jsonCell = tmpJsonCell;
            bg = tmpBg;
            colors = tmpColors;
            shape = tmpShape;
            UpdatePins();
            UpdatePresentation();
        }

        public Dictionary<string, ShapeColor> Colors
        {
            get { return colors; }
        }

        public bool IsFlatTriFlipped
        {
            // Reads triangle orientation from the Bg child's z rotation: anything above 1 degree,
            // e.g. 180, counts as flipped.
            get { return transform.Find("Bg").localEulerAngles.z > 1; }
        }

        public int SideNumber
        {
            get { return sideNumber; }
        }

        /// <summary>
        /// Assigns colors by position: the i-th entry goes to the i-th part sprite's pinName, so
        /// pColors needs at least as many entries as the shape has part sprites. The existing
        /// dictionary is cleared in place before it is refilled.
        /// </summary>
        public void SetColors(ShapeColor[] pColors)
        {
            print("set colors " + pColors.ListToString());
            colors.Clear();
            for (int i = 0; i < Behaviour.Parts.dictionary[Shape].partSprites.Count; i++)
            {
                colors.Add(Behaviour.Parts.dictionary[Shape].partSprites[i].pinName, pColors[i]);
            }

            View.UpdatePinSprites(this);
        }

        /// <summary>
        /// Replaces the dictionary with a new one, casting each int value to ShapeColor.
        /// </summary>
        public void SetColors(Dictionary<string, int> pColors)
        {
            colors = pColors.ToDictionary(pair => pair.Key, pair => (ShapeColor) pair.Value);
            View.UpdatePinSprites(this);
        }

        /// <summary>
        /// Finds the color at a rotated pin key. Curved sprites (keys with '-') that contain the
        /// key are checked first, and the first match decides, giving None if that curve has no
        /// color. Otherwise the key must name both a sprite and a colored entry, else the result is
        /// None.
        /// </summary>
        private ShapeColor ColorOf(int direction, string keyPostfix)
        {
            string key = GetUniKey(direction, keyPostfix);
            
            IEnumerable<KeyValuePair<string, tk2dSprite>> curves = Sprites.Where(pair => pair.Key.Contains("-"));
            foreach (var curve in curves.Where(curve => curve.Key.Contains(key)))
            {
                if (!colors.ContainsKey(curve.Key))
                {
                    return ShapeColor.None;
                }
                else
                {
                    return colors[curve.Key];

                }

            }

			if(!Sprites.ContainsKey(key)){
				return ShapeColor.None;
			}else
			if(!colors.ContainsKey(key)){
				return ShapeColor.None; 
			}else{
				return colors[key];
			}

        }


        /// <summary>
        /// Turns a side index into a side letter offset by the current Side: Right adds 0, Down
        /// adds 2 and any other side adds 1, modulo 3. E.g. Side "Down", direction 2, postfix "1":
        /// (2+2)%3 = 1, giving "D1".
        /// </summary>
        private string GetUniKey(int direction, string keyPostfix)
        {
            int number = side == "Right" ? 0 : (side == "Down" ? 2 : 1);
            return sidesLetters[(direction + number) % 3] + keyPostfix;
        }


        /// <summary>
        /// Compares this cell's color at key1 with the other cell's color at key2, each key rotated
        /// by its own cell's Side.
        /// </summary>
        public bool SameColorAs(PuzzleCell puzzleCell, int i, string key1, string key2)
        {
            return ColorOf(i, key1) == puzzleCell.ColorOf(i, key2);
        }

        /// <summary>
        /// Non-triangle cells may always interact; triangles may only when both have the same flip
        /// state.
        /// </summary>
        public bool CanInteractWith(PuzzleCell puzzleCell)
        {
            if (SideNumber != 3)
            {
                return true;
            }

            return puzzleCell.IsFlatTriFlipped == IsFlatTriFlipped;
        }


        /// <summary>
        /// Collects the pins that match a sprite key, looking at the first three sides only.
        /// </summary>
        public List<string> GetPinsBySpriteKey(string spriteKey)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                PinSide side = Pins.sides[i];
                result.AddRange(side.GetPinsBySpriteKey(sidesLetters[i], spriteKey));
            }

            return result;
        }
    }
}
