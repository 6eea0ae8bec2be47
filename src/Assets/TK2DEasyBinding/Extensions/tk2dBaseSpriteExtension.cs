/*
 * Sizes tk2d sprites in source pixels. SetSize converts a pixel size to world size through the
 * definition's texel size and sets the scale relative to the untrimmed bounds. GetSourcePixelSize
 * does the reverse, and AdjustSizeToSquare combines the two.
 */
using UnityEngine;

namespace Assets.TK2DEasyBinding.Extensions
{
    public class tk2dExtensions
    {

    }

    public static class tk2dBaseSpriteExtension
    {
        public static void SetSize(this tk2dBaseSprite sprite, Vector2 pixelSize) {
            tk2dSpriteDefinition sd = sprite.CurrentSprite;
            Vector2 worldSize = new Vector2(sd.texelSize.x * pixelSize.x, sd.texelSize.y*pixelSize.y);

            // Element 1 of untrimmedBoundsData is used as the unscaled size that the scale divides
            // into.
            Vector3 baseSize = sd.untrimmedBoundsData[1];

            Vector3 baseScale = new Vector3(worldSize.x/baseSize.x, worldSize.y/baseSize.y, 1);

            sprite.scale = baseScale;


        }


        public static Vector2 GetSourcePixelSize(this tk2dBaseSprite sprite)
        {

            tk2dSpriteDefinition sd = sprite.CurrentSprite;

            Vector3 baseSize = sd.untrimmedBoundsData[1];

            return new Vector2(baseSize.x/sd.texelSize.x, baseSize.y / sd.texelSize.y);
        }


        public static void AdjustSizeToSquare(this tk2dBaseSprite sprite, int side)
        {

            Vector2 pixelSize = sprite.GetSourcePixelSize();


            float x = pixelSize.x;
            float y = pixelSize.y;

            Vector2 newSize;

            // Keeps the aspect ratio while fitting the longer side. For example, a 400x200 source
            // with side 100 gives sf 4 and a size of 100x50. Square sources take the else branch.
            if (x > y)
            {
                float sf = x / side;
                newSize = new Vector2(side, y / sf);
            }
            else
            {
                float sf = y / side;
                newSize = new Vector2(x / sf, side);
            }

            sprite.SetSize(newSize);
        }
    }

}
