// Stand-in for the Gamelogic Grids library, written from this project's callers (not the library itself).
// What the library's example scenes (FlatTriTest) use: the screen's rectangle, a palette and a cell.
using UnityEngine;

namespace Gamelogic.Grids.Examples
{
    public static class ExampleUtils
    {
        public static Rect ScreenRect => new Rect(0, 0, Screen.width, Screen.height);

        public static readonly Color[] Colors = {Color.red, Color.green, Color.blue, Color.yellow};
    }

    /// <summary>A cell of the examples: a colour, a highlight and a turn about z.</summary>
    public class SpriteCell : MonoBehaviour
    {
        public bool HighlightOn { get; set; }

        public Color Color { get; set; }

        public void SetAngle(float angle) => transform.SetLocalRotationZ(angle);
    }
}
