/*
 * Renders triangle cells. It turns the shape parts to the cell's side, taking the background's
 * flip into account, and highlights connected pins. UpdatePinSprites first resets every active
 * part sprite to its plain color. It then takes the pins set in both Pins and PinStates and puts
 * the matching straight sprites, plus any curved sprite with a connected end, into a shine state.
 * Colors come from the cell's Colors dictionary, falling back to green, and are turned into Unity
 * colors through the current color map held by the Main singleton.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Gamelogic;
using UnityEngine;
using Color = UnityEngine.Color;
using GameObject = UnityEngine.GameObject;

namespace Assets.Scripts.View.CellView
{
    public class FlatTriUnityCellView : UnityCellView
    {
        private const ShapeColor DefaultColor = ShapeColor.Green;
        /// <summary>
        /// Read from the Main singleton on every access, so a change of the current map shows on
        /// the next update.
        /// </summary>
        private Dictionary<ShapeColor, UnityEngine.Color> colorMap { get { return Singleton<Main>.Instance.CurrentColorMap; } }

        public override void ApplySideRotation(string sideStr, bool isMirrored)
        {
            var shapeParts = gameObject.transform.Find("ShapeParts");
                        
            var side = (FlatTriSide) System.Enum.Parse(typeof (FlatTriSide), sideStr);

            // The Bg z angle is truncated to an int: 0 is an upright triangle, and any other value
            // is treated as flipped.
            int bgAngle = (int) gameObject.transform.Find("Bg").localEulerAngles.z;            

            if (bgAngle == 0)
            {
                switch (side)
                {
                    case FlatTriSide.Right:
                        shapeParts.SetLocalRotationZ(0);
                        break;
                    case FlatTriSide.Down:
                        shapeParts.SetLocalRotationZ(240);
                        break;
                    case FlatTriSide.Left:
                        shapeParts.SetLocalRotationZ(120);
                        break;                    
                }
            }
            else
            {           
                // Flipped triangles use the upright angles plus 180 degrees: 0 becomes 180, 240
                // becomes 60 and 120 becomes 300.
                switch (side)
                {
                    case FlatTriSide.Right:
                        shapeParts.SetLocalRotationZ(180);
                        break;
                    case FlatTriSide.Down:
                        shapeParts.SetLocalRotationZ(60);
                        break;
                    case FlatTriSide.Left:
                        shapeParts.SetLocalRotationZ(300);
                        break;                    
                }
            }
        }


        public override void UpdatePinSprites(PuzzleCell cell)
        {
            DisableAllPinSprites(cell);

            // Shape "None" leaves every sprite reset, with no shine.
            if (cell.Shape.Equals("None"))
            {
                return;
            }

            List<string> connectedPins = GetConnectedPins(cell);
            

            //shape parts
            foreach (string pin in connectedPins)
            {
                if (!cell.Sprites.ContainsKey(pin))
                    continue;
                
                        
                MakeItShine(cell, pin, cell.Sprites[pin]);
            }

            // with curved sides
            var curves = cell.Sprites.Where(pair => pair.Key.Contains("-"));
            foreach (var curve in curves)
            {
                // Curve keys name two pins joined by '-'; one connected end is enough to light the
                // curve.
                var names = curve.Key.Split('-');
                if (!connectedPins.Contains(names[0]) && !connectedPins.Contains(names[1]))
                    continue;


                MakeItShine(cell, curve.Key, curve.Value);
            }
        }

        /// <summary>
        /// Colors the sprite and both shine children, whose sprites are named after the base sprite
        /// with "Shine" appended. shine2 gets the same color at alpha 100/256, about 0.39, giving a
        /// softer second layer.
        /// </summary>
        private void MakeItShine(PuzzleCell cell, string key, tk2dSprite s)
        {
            var c = cell.Colors.ContainsKey(key) ? cell.Colors[key] : DefaultColor;

            GameObject shine1 = s.transform.Find("shine1").gameObject;
            GameObject shine2 = s.transform.Find("shine2").gameObject;

            shine1.GetComponent<tk2dSprite>().SetSprite(s.CurrentSprite.name + "Shine");
            shine2.GetComponent<tk2dSprite>().SetSprite(s.CurrentSprite.name + "Shine");

            Color color = colorMap[c];
            color.a = 100f / 256f;
            shine1.GetComponent<tk2dSprite>().color = colorMap[c];
            shine2.GetComponent<tk2dSprite>().color = color;
            s.color = colorMap[c];

            shine1.SetActive(true);
            shine2.SetActive(true);

        }


        /// <summary>
        /// Returns each active part sprite to its resting look: shine children off, color from
        /// Colors or green, local z 0. Central pins are left as they are. The pin name is found by
        /// searching Sprites for the sprite, so every other active child must be registered there.
        /// </summary>
        public override void DisableAllPinSprites(PuzzleCell cell)
        {
            
            var shapeParts = cell.transform.Find("ShapeParts");
            for (var i = 0; i < shapeParts.transform.childCount; i++)
            {
                if (!shapeParts.GetChild(i).gameObject.activeSelf)
                    continue;
                tk2dSprite s = shapeParts.GetChild(i).GetComponent<tk2dSprite>();
                if (s.CurrentSprite.name.StartsWith("CentralPin"))
                    continue;//never toggle off

                string pinName = cell.Sprites.Keys.First(s1 => cell.Sprites[s1].Equals(s));
                ShapeColor pinColor = cell.Colors.ContainsKey(pinName)
                    ? cell.Colors[pinName]
                    : DefaultColor;

                s.transform.GetChild(0).gameObject.SetActive(false);
                s.transform.GetChild(1).gameObject.SetActive(false);
                s.color = colorMap[pinColor];
                s.transform.SetLocalZ(0);
            }
            
        }

        
        /// <summary>
        /// Lists the pins set in both the shape pins and the state, naming each with the side
        /// letter rotated by the cell's Side, the same offset PuzzleCell.GetUniKey uses. E.g. Side
        /// "Left" shifts by 1, so Pin1 on side 0 becomes "D1".
        /// </summary>
        private List<string> GetConnectedPins(PuzzleCell cell)
        {
            List<string> result = new List<string>();
	    	int number = cell.Side == "Right" ? 0 : (cell.Side == "Down" ? 2 : 1);
            for (int i = 0; i < 3; i++)
            {                
                PinSide side = cell.Pins.sides[i];
                PinSide stateSide = cell.PinStates.sides[i];

                if (side.Pin1 && stateSide.Pin1)
                {
					result.Add(PuzzleCell.sidesLetters[(i + number)%3] + "1");
                }
                if (side.Pin2 && stateSide.Pin2)
                {
					result.Add(PuzzleCell.sidesLetters[(i + number)%3] + "2");
                }
                if (side.PinM && stateSide.PinM)
                {
					result.Add(PuzzleCell.sidesLetters[(i + number)%3] + "M");
                }
            }

            return result;
        }
    }
}
