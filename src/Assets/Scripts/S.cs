/*
 * Static tables for the game: colour palettes, the shop's lots and three point maps of a triangle
 * hexagon. The point maps are built when the class first loads. Each grid point is taken to world
 * space, transformed there and mapped back to a grid point.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers.Platform;
using Gamelogic.Grids;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>The game's settings.</summary>
    public static class S
    {
        /// <summary>A level's colorMap names one of these.</summary>
        public static readonly Dictionary<string, Dictionary<ShapeColor, Color>> ColorMaps = new Dictionary<string, Dictionary<ShapeColor, Color>>
        {
            {
                "Default", new Dictionary<ShapeColor, Color>
                {
                    {ShapeColor.Green, new Color(0.30f, 0.80f, 0.35f)},
                    {ShapeColor.Blue, new Color(0.25f, 0.50f, 0.95f)},
                    {ShapeColor.Red, new Color(0.90f, 0.25f, 0.25f)},
                    {ShapeColor.Yellow, new Color(0.95f, 0.85f, 0.20f)},
                    {ShapeColor.None, Color.white},
                }
            },
        };

        /// <summary>A part whose mirror image is another part, to the other; none of the parts has such a twin.</summary>
        public static readonly Dictionary<string, string> HexSymPartMap = new Dictionary<string, string>();

        /// <summary>
        /// The symmetry maps have keys only for points of this hexagon of side 3.
        /// </summary>
        private static readonly FlatTriGrid<int> SymGrid = FlatTriGrid<int>.BeginShape().Hexagon(3).EndShape();
        /// <summary>
        /// The cell size sets how grid points map to world space; every symmetry below acts on
        /// world coordinates about the world origin.
        /// </summary>
        private static readonly FlatTriMap SymMap = new FlatTriMap(new Vector2(256, 222));

        /// <summary>The generators' symmetries of the triangle editor board, a hexagon of side 3 about its centre.</summary>
        public static readonly Dictionary<FlatTriPoint, FlatTriPoint> HexSymMap = Symmetry(p => true, w => -w);
        /// <summary>
        /// Only points strictly left of the vertical axis are keys, so each pair appears once: a
        /// point at world (-x, y) maps to the grid point at (x, y).
        /// </summary>
        public static readonly Dictionary<FlatTriPoint, FlatTriPoint> HalfSymMap = Symmetry(w => w.x < 0, w => new Vector2(-w.x, w.y));
        /// <summary>
        /// Mirrors each point across the horizontal axis: world (x, y) goes to (x, -y).
        /// </summary>
        public static readonly Dictionary<FlatTriPoint, FlatTriPoint> HorSymMap = Symmetry(p => true, w => new Vector2(w.x, -w.y));

        private static Dictionary<FlatTriPoint, FlatTriPoint> Symmetry(System.Func<Vector2, bool> from, System.Func<Vector2, Vector2> image) =>
            SymGrid.Where(p => from(SymMap.GridToWorld(p))).ToDictionary(p => p, p => SymMap.RawWorldToGrid(image(SymMap.GridToWorld(p))));

        /// <summary>
        /// A completed purchase finds its lot here by productId, and First throws when no lot has
        /// that id.
        /// </summary>
        public static readonly List<ShopLot> ShopLots = new List<ShopLot>
        {
            new ShopLot {productId = "hints_10", hints = 10, priceText = "$0.99", vkPrice = 7},
            new ShopLot {productId = "hints_50", hints = 50, priceText = "$2.99", vkPrice = 20},
            new ShopLot {productId = "remove_ads", removesAds = true, priceText = "$1.99", vkPrice = 14},
        };

        /// <summary>The shop's free lot, taken once a FreeLotPeriod.</summary>
        public static readonly ShopLot FreeLot = new ShopLot {productId = "free", hints = 1};

        /// <summary>
        /// Passes the call to the platform that Platf chose.
        /// </summary>
        public static void SetLowFramerate() => Platf.Inst.SetLowFramerate();
    }

    public static class SUtils
    {
        /// <summary>
        /// Translates a term through I2 Localization.
        /// </summary>
        public static string L(string term) => LocalizationManager.GetTranslation(term);
    }
}
