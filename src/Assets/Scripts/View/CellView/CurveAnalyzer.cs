using UnityEngine;

namespace Assets.Scripts.View.CellView
{
    /// <summary>
    /// Tells which way a curved stripe bends on screen, after the turns and mirrors of the sprite
    /// and of its parents, so that UnityCellView can pick the up or the down drawing of it.
    /// </summary>
    public class CurveAnalyzer
    {
        /// <summary>
        /// The up-right drawing bends towards its own upper right, the down-right one towards its
        /// lower right; the sprite's scale mirrors that, and the world turns it.
        /// </summary>
        public bool IsCurveUpInThePuzzle(tk2dSprite sprite)
        {
            var down = sprite.CurrentSprite.name.StartsWith("CurvedStripeDownRight");
            var bend = new Vector3(sprite.scale.x, down ? -sprite.scale.y : sprite.scale.y, 0);
            return sprite.transform.TransformDirection(bend).y > 0;
        }
    }
}
