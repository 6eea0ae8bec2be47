/*
 * Draws a puzzle cell by finding named children under gameObject and setting their sprites,
 * rotation, scale and visibility from a PuzzleCell. Init must run after gameObject is assigned,
 * because it caches the Bounds child that UpdateHighlight toggles. UpdateShape clears every
 * ShapeParts child and then fills them in order from the cell's part sprite list. For cells whose
 * SideNumber is 3, it also attaches shine overlays and registers each sprite in cell.Sprites.
 * UpdateStripes later corrects stripe and curve sprites against their final rotation and
 * mirroring. Subclasses supply pin sprite handling and side rotation.
 */
using System;
using System.Linq;
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Gamelogic;
using UnityEngine;

namespace Assets.Scripts.View.CellView 
{
    public abstract class UnityCellView : ICellView 
    {
        /// <summary>
        /// Root object whose children are looked up by name ("ShapeParts", "Bg", "Bg1", "IsFixed",
        /// "Bounds", "NumberText" and others); it must be set before any other member is used.
        /// </summary>
        public GameObject gameObject;

        private GameObject bounds;
        /// <summary>
        /// Looked up again on every access rather than cached.
        /// </summary>
        private GameObject ShapeObject => gameObject.transform.Find("ShapeParts").gameObject;

        public abstract void ApplySideRotation(string side, bool isMirrored);
        public abstract void UpdatePinSprites(PuzzleCell cell);
        public abstract void DisableAllPinSprites(PuzzleCell cell);

        public void Init()
        {
            bounds = gameObject.transform.Find("Bounds").gameObject;
            gameObject.transform.Find("IsClosed").gameObject.SetActive(false);
            gameObject.transform.Find("IsNew").gameObject.SetActive(false);
        }

        public void UpdateNumberText(string numberText)
        {
            var textTransform = gameObject.transform.Find("NumberText");

            // A null or empty text hides the label instead of showing a blank one.
            if (String.IsNullOrEmpty(numberText))
            {
                textTransform.gameObject.SetActive(false);
                return;
            }

            textTransform.gameObject.SetActive(true);

            var textMesh = textTransform.gameObject.GetComponent<tk2dTextMesh>();
            textMesh.text = numberText;
        }

        public void UpdateShape(PuzzleCell cell)
        {
            // Resetting first clears rotations, shine children and active flags left by a previous
            // shape, so only the new part's sprites remain visible.
            ResetShapes();
            EnableShape(cell);
        }

        public void ShowConnected(PuzzleCell cell)
        {
            var connectedTransform = gameObject.transform.Find("Connected");

            if (connectedTransform == null) return;
            // Only cells with SideNumber 3 that have a Connected child get their pin sprites
            // refreshed, through the subclass's UpdatePinSprites.
            if (cell.SideNumber != 3) return;

            UpdatePinSprites(cell);
        }

        public void ResetShapes()
        {
            var parts = gameObject.transform.Find("ShapeParts");

            for (int i = 0; i < parts.childCount; i++)
            {
                var partTransform = parts.GetChild(i);
                partTransform.transform.localEulerAngles = new Vector3(0, 0, 0);
                // Removes the shine clones that EnableShape parents under each part sprite.
                partTransform.transform.DestroyChildrenImmediate();
                partTransform.gameObject.SetActive(false);
            }
        }

        public void EnableShape(PuzzleCell cell)
        {
            var parts = gameObject.transform.Find("ShapeParts");

            var part = cell.PuzzlePart;

            // Cleared so cell.Sprites holds only this rebuild's pin sprites.
            cell.Sprites.Clear();
            bool addCentralPin = false;

            // Part sprite i is written into ShapeParts child i, so ShapeParts needs at least as
            // many children as there are part sprites.
            for (int i = 0; i < part.partSprites.Count; i++)
            {
                var sData = part.partSprites[i];
                var sprite = parts.GetChild(i).GetComponent<tk2dSprite>();

                sprite.SetSprite(sData.name);

                if (sData.name.Contains("Ark3") || sData.name.Contains("PinLong"))
                {
                    // A central pin is added only when a FlatTriCellBehaviour cell has at least
                    // one sprite whose name contains Ark3 or PinLong.
                    if (cell.Behaviour is FlatTriCellBehaviour)
                    {
                        addCentralPin = true;
                    }
                }

                sprite.transform.localPosition = new Vector3(sData.posX, sData.posY, sData.posZ);
                sprite.scale = new Vector3(sData.spriteScaleX, sData.spriteScaleY, 1);
                sprite.transform.SetLocalRotationZ(sData.spriteRotationZ);
                sprite.gameObject.SetActive(true);

                sprite.gameObject.transform.DestroyChildrenImmediate();

                if (cell.SideNumber == 3)
                {
                    // Each sprite of a SideNumber 3 cell gets two hidden shine clones, placed
                    // slightly in front of it at z -0.05 and -0.1 and matching its scale.
                    GameObject shinePart1 = UnityEngine.Object.Instantiate(Main.Instance.shine1);
                    GameObject shinePart2 = UnityEngine.Object.Instantiate(Main.Instance.shine2);

                    shinePart1.transform.SetParent(sprite.transform);
                    shinePart1.transform.ResetLocal();
                    shinePart1.transform.SetLocalZ(-0.05f);

                    shinePart1.GetComponent<tk2dSprite>().scale = sprite.scale;

                    shinePart2.transform.SetParent(sprite.transform);
                    shinePart2.transform.ResetLocal();
                    shinePart2.transform.SetLocalZ(-0.1f);

                    shinePart2.GetComponent<tk2dSprite>().scale = sprite.scale;

                    shinePart1.name = "shine1";
                    shinePart2.name = "shine2";

                    shinePart1.SetActive(false);
                    shinePart2.SetActive(false);

                    // The sprite is keyed by its pin name so other code can find it through
                    // cell.Sprites.
                    cell.Sprites.Add(sData.pinName, sprite);
                }
            }

            if (addCentralPin)
            {
                // Uses the first child after the part sprites; with 3 part sprites, children 0 to
                // 2 hold the parts and child 3 becomes the central pin.
                var cSprite = parts.GetChild(part.partSprites.Count).GetComponent<tk2dSprite>();
                
                cSprite.SetSprite("CentralPin");

                cSprite.transform.SetLocalXYZ(0f, 33f, -1f);
                cSprite.transform.SetLocalRotationZ(0f);

                cSprite.scale = new Vector3(1f, 1f, 1f);
                cSprite.color = Color.white;
                cSprite.gameObject.SetActive(true);
            }
        }

        public void SetBg(PuzzleCell cell)
        {
            // Cells with SideNumber 3 use a Unity SpriteRenderer on Bg1, picked by name from
            // Main.Instance.triangles; First throws InvalidOperationException if no name matches.
            // Other cells set a tk2d sprite on Bg.
            if (cell.SideNumber == 3)
            {
                var bgSprite = gameObject.transform.Find("Bg1").GetComponent<SpriteRenderer>();
                
                bgSprite.sprite = Main.Instance.triangles.First(tr => tr.name.Equals(cell.Bg));
                
                return;
            }

            var tSprite = gameObject.transform.Find("Bg").GetComponent<tk2dSprite>();
            tSprite.SetSprite(cell.Bg);
        }

        public void UpdateHighlight(PuzzleCell cell)
        {
            bounds.SetActive(cell.HighlightOn);
        }

        public void ApplyMode(PuzzleCell cell)
        {
            GameObject cadena = gameObject.transform.Find("IsFixed").gameObject;
            // Hidden first, then shown for Rotatable and Fixed modes; an unlisted mode throws.
            cadena.SetActive(false);

            switch (cell.Mode)
            {
                case Mode.Normal:
                    break;
                case Mode.Rotatable:
                    cadena.SetActive(true);
                    break;
                case Mode.Fixed:
                    cadena.SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void UpdateStripes()
        {
            // The true argument includes inactive children. Line stripes are fixed before curves
            // for each sprite.
            foreach (var sprite in ShapeObject.GetComponentsInChildren<tk2dSprite>(true))
            {
                ProcessLines(sprite);
                ProcessCurves(sprite);
            }
        }

        private static void ProcessLines(tk2dSprite sprite)
        {
            // The angle is read before any swap; a later RotateSprite changes the name that the
            // flip check at the end reads.
            var angle = Angle(sprite);

            if (sprite.CurrentSprite.name.StartsWith("Horizontal"))
            {
                // At 90 or 270 degrees, a horizontal stripe becomes a vertical one turned a
                // further 90 degrees. Once renamed, it no longer matches the Horizontal flip check
                // below.
                if (IsRotatedBy90(angle))
                    RotateSprite(sprite, "VerticalStripe");
            }
            else if (sprite.CurrentSprite.name.StartsWith("Vertical"))
            {
                if (IsRotatedBy90(angle))
                    RotateSprite(sprite, "HorizontalStripe");
            }

            // For a vertical stripe just swapped to HorizontalStripe, IsFlipRequired recomputes
            // the angle from the new rotation.
            if (sprite.CurrentSprite.name.StartsWith("Horizontal") && IsFlipRequired(sprite))
                FlipSpriteByY(sprite);
        }

        private static void ProcessCurves(tk2dSprite sprite)
        {
            // A plain CurvedStripe is first renamed to the UpRight variant so that it takes part
            // in the direction check below.
            if (sprite.CurrentSprite.name.Equals("CurvedStripe"))
                sprite.SetSprite("CurvedStripeUpRight");

            var curvedUp = new CurveAnalyzer().IsCurveUpInThePuzzle(sprite);

            var downRight = sprite.CurrentSprite.name.StartsWith("CurvedStripeDownRight");
            var upRight = sprite.CurrentSprite.name.StartsWith("CurvedStripeUpRight");

            // When the analyzer's direction disagrees with the sprite's name, the name is swapped
            // and the sprite mirrored in Y. For example, a DownRight sprite that CurveAnalyzer
            // reports as curving up becomes UpRight with scale.y negated.
            if (curvedUp && downRight)
                ReplaceCurvedSprite(sprite, "CurvedStripeUpRight");

            if (!curvedUp && upRight)
                ReplaceCurvedSprite(sprite, "CurvedStripeDownRight");
        }

        private static void ReplaceCurvedSprite(tk2dSprite sprite, string newSpriteName)
        {
            sprite.SetSprite(newSpriteName);

            var scale = sprite.scale;
            scale.y = -scale.y;

            sprite.scale = scale;
        }

        public static int Angle(tk2dSprite sprite)
        {
            // eulerAngles.z is in 0..360 and is rounded, so 89.99 gives 90; values below 10 count
            // as 0 to absorb float drift, e.g. 4.7 gives 0.
            int angle = (int)Mathf.Round(sprite.transform.eulerAngles.z);
            // Rounding can yield 360, for example from 359.6. IsRotatedBy90 and IsFlipped both
            // return false for 360, so it behaves like 0.
            angle = Mathf.Abs(angle) < 10 ? 0 : angle;

            return angle;
        }

        public static bool IsFlipRequired(tk2dSprite sprite)
        {
            var angle = Angle(sprite);

            // Counts mirrorings as a parity: a negative tk2d scale.y, a negative world scale.y and
            // a 180-degree rotation each add one. For example, scale.y -1 at 180 degrees sums to
            // 2, so no flip is needed.
            int flipSum = 0;
            flipSum += Mathf.Sign(sprite.scale.y) < 0 ? 1 : 0;
            flipSum += Mathf.Sign(sprite.transform.lossyScale.y) < 0 ? 1 : 0;
            flipSum += IsFlipped(angle) ? 1 : 0;

            return flipSum % 2 != 0;
        }

        private static bool IsRotatedBy90(int angle) =>
            Mathf.Abs(angle) % 90 == 0 && Mathf.Abs(angle) % 180 != 0;

        private static bool IsFlipped(int angle) =>
            Mathf.Abs(angle) % 180 == 0 && Mathf.Abs(angle) % 360 != 0;

        private static void FlipSpriteByY(tk2dSprite sprite)
        {
            var scale = sprite.scale;
            scale.y = -scale.y;
            sprite.scale = scale;
        }

        private static void RotateSprite(tk2dSprite sprite, string newSpriteName)
        {
            sprite.SetSprite(newSpriteName);
            // Adds a quarter turn to the current local rotation.
            sprite.transform.SetLocalRotationZ(sprite.transform.localEulerAngles.z + 90);

            var scale = sprite.scale;
            var x = scale.x;
            // Swaps the x and y scale, so a scale of (3, 1) becomes (1, 3) along with the quarter
            // turn.
            scale.x = scale.y;
            scale.y = x;

            sprite.scale = scale;
        }

        public void SetAngle(float angle)
        {
            var bg = gameObject.transform.Find("Bg");
            var shapeParts = gameObject.transform.Find("ShapeParts");

            bg.SetLocalRotationZ(angle);
            gameObject.transform.Find("Bg1").SetLocalRotationZ(angle);
            gameObject.transform.Find("IsFixed").SetLocalRotationZ(angle);
            gameObject.transform.Find("Bounds").SetLocalRotationZ(angle);
            shapeParts.SetLocalRotationZ(angle);
            // ShapeParts sits at y 38.1 for positive angles and at -38.1 for zero or negative
            // ones.
            shapeParts.SetLocalY(38.1f * (angle <= 0 ? -1 : 1));
        }
    }
}
