/*
 * Builds the game objects that the game's code looks up by name or by binding path, with blank
 * art. Build makes the camera, the Main behaviour with its cell and shine prefabs, the sound
 * controller and the service objects. It then builds the tk2dRoot tree, whose UI child holds each
 * screen; the Editor scene also gets ConstructorGrid and the editor canvas. Screens are made
 * through small helpers that add a widget and set its binding Path. Those paths are what Printer
 * prints and what Session.Click matches.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Test;
using Assets.Scripts.Grid;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using Kender.uGUI;
using UnityEngine;
using UnityEngine.UI;
using View.Handler;

namespace Player
{
    /// <summary>
    /// Builds what the "Main" and "Editor" scenes and the prefabs hold, by the names the game looks
    /// up: the camera, the scene's behaviours, tk2dRoot, the screens with their binding paths and,
    /// in the editor, Canvas/Panel with its widgets. Art is blank.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// Used both as the Resources key and as the name of the scene instance, so a lookup by
        /// either route finds this controller.
        /// </summary>
        public const string SoundControllerPrefab = "Sound Controller";

        /// <summary>
        /// Session calls this once, after resetting the engine. pack becomes Main.loadPack, and
        /// editor adds the editor-only objects at the end.
        /// </summary>
        public static void Build(bool editor, int pack)
        {
            var camera = new GameObject("Main Camera");
            // Session.Mouse turns cell positions into pointer positions through Camera.main.
            camera.transform.localPosition = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<tk2dCamera>();

            var main = new GameObject("Main").AddComponent<Main>();
            main.loadPack = pack;
            main.cellPrefab = CellPrefab("Cell", false);
            main.flatHexCellPrefab = CellPrefab("FlatHexCell", false);
            // Of the three cell prefabs, only this flat triangle one gets the extra Bg1 and
            // Connected children.
            main.flatTriCellPrefab = CellPrefab("FlatTriCell", true);
            main.shine1 = Prefab("shine1", go => go.AddComponent<tk2dSprite>());
            main.shine2 = Prefab("shine2", go => go.AddComponent<tk2dSprite>());
            main.triangles = new[] {new Sprite {name = "Cube1"}};

            var sound = Prefab(SoundControllerPrefab, go =>
            {
                go.AddComponent<AudioSource>();
                // The clips carry names only.
                go.AddComponent<SoundController>().clips = new[] {"click", "wood_click", "MAGIC_SPELL_Flyby_Whoosh_Airy_Pad_stereo"}
                    .Select(clip => new AudioClip {name = clip}).ToArray();
            });
            Resources.Register(SoundControllerPrefab, sound);
            // Instantiate would give the copy a (Clone) suffix, so the name is set back to the
            // prefab's name.
            UnityEngine.Object.Instantiate(sound).name = SoundControllerPrefab;

            new GameObject("EasyBinding").AddComponent<EasyBinding>();
            new GameObject("Analytics").AddComponent<AnalyticsInst>();
            new GameObject("HttpClient").AddComponent<HttpClient>();

            var tk2dRoot = new GameObject("tk2dRoot");
            Child("Bg", tk2dRoot).AddComponent<tk2dSprite>().SetSprite("Bg");
            Child("Arrow", tk2dRoot).AddComponent<tk2dSprite>().SetSprite("Arrow");

            var ui = Child("UI", tk2dRoot);
            // This is the binding root for every screen below it; the editor canvas gets a root of
            // its own.
            ui.AddComponent<EasyBindingRoot>();
            Title(ui);
            Packs(ui);
            Levels(ui);
            Board(ui);
            Win(ui);
            Shop(ui);
            Pause(ui);
            Message(ui);

            // Everything after this exists only in the Editor scene.
            if (!editor) return;
            new GameObject("ConstructorGrid").AddComponent<ConstructorGrid>();
            EditorPanel();
        }

        private static void Title(GameObject ui)
        {
            var view = View(ui, "TitleView");
            Button(view, "Play", "TitleView.Play", "Play");
            Button(view, "CloudSave", "TitleView.CloudSave", "Cloud");
            Visibility(Child("CloudOn", view), "TitleView.IsCloudSaveOn");
        }

        private static void Packs(GameObject ui)
        {
            var view = View(ui, "PacksView");
            var regular = Child("Regular", view);
            // The regular layout shows while IsWebGL is false, and the WebGL layout shows while it
            // is true.
            Visibility(regular, "PacksView.IsWebGL").Inverted = true;
            var webGL = Child("WebGLVersion", view);
            Visibility(webGL, "PacksView.IsWebGL");
            // Both layouts bind the same paths, so a click on PacksView.Pack2 reaches every found
            // button with that path.
            foreach (var layout in new[] {regular, webGL})
            {
                for (var pack = 1; pack <= 3; pack++)
                {
                    var button = Button(layout, "Button" + pack, "PacksView.Pack" + pack, "Pack " + pack);
                    Text(button, "Status", "PacksView.Pack" + pack + "Status");
                    // Pack 1 has no lock. The lock on packs 2 and 3 uses an inverted IsPackNOpen,
                    // so it shows while that pack is closed.
                    if (pack == 1) continue;
                    var lockImage = Child("Lock", button);
                    lockImage.AddComponent<Image>();
                    Child("Icon", lockImage).AddComponent<Image>();
                    Visibility(lockImage, "PacksView.IsPack" + pack + "Open").Inverted = true;
                    Text(lockImage, "LockStatus", "PacksView.Pack" + pack + "LockStatus");
                }
            }
            TopBar(view);
        }

        /// <summary>The bar that packs and levels share.</summary>
        private static void TopBar(GameObject view)
        {
            // These buttons bind the LevelsView paths on both the packs and the levels screens.
            var bar = Child("TopBar", view);
            Button(bar, "Back", "LevelsView.Back", "Back");
            Button(bar, "Shop", "LevelsView.OpenShopView", "Shop");
        }

        private static void Levels(GameObject ui)
        {
            var view = View(ui, "LevelsView");
            TopBar(view);
            // Each level item carries a Text and a Completed image, and Printer.Items reads the
            // image for its (completed) mark.
            List(view, "Levels", "LevelsView.Levels", Item("LevelItem", "Text", "Completed"));
        }

        private static void Board(GameObject ui)
        {
            var view = View(ui, "BoardView");
            Text(view, "LevelName", "BoardView.LevelName");
            Button(view, "Back", "BoardView.Back", "Back");
            Button(view, "Restart", "BoardView.Restart", "Restart");
            Button(view, "Pause", "BoardView.Pause", "Pause");
            Button(view, "Shop", "BoardView.Shop", "Shop");
            Button(view, "Hint", "BoardView.Hint", "Hint");
            // The hint count binds to the shop's path, so the board and the shop read the same
            // value.
            Text(view, "HintsNumber", "ShopView.HintsNumber");
            Visibility(Child("HintActive", view), "BoardView.IsHintActive");
            // The share button is both click-bound and shown only while IsShareVisible allows.
            Visibility(Button(view, "Share", "BoardView.Share", "Share"), "BoardView.IsShareVisible");
            Visibility(Child("Processing", view), "BoardView.IsProcessingVisible");
        }

        private static void Win(GameObject ui)
        {
            var view = View(ui, "WinView");
            // The title is plain text with no binding, so the screen command does not print it.
            Child("Title", view).AddComponent<tk2dTextMesh>().text = "Solved!";
            Button(view, "Next", "WinView.Next", "Next");
        }

        private static void Shop(GameObject ui)
        {
            var view = View(ui, "ShopView");
            Button(view, "Back", "ShopView.Back", "Back");
            Text(view, "HintsNumber", "ShopView.HintsNumber");
            List(view, "Lots", "ShopView.Lots", Item("LotItem", "Text", "Price"));
            var freeLot = Child("FreeLot", view);
            Visibility(freeLot, "ShopView.IsFreeAvailable");
            Button(freeLot, "Free", "ShopView.Free", "Free hint");
            Text(view, "FreeWait", "ShopView.FreeWait");

            // As the scene wires it: the skip button's click calls ShopViewBehaviour.Skip.
            var behaviour = view.AddComponent<ShopViewBehaviour>();
            // The skip button has no binding, so the screen command lists it as ShopView/Skip and
            // click finds it under that Parent/Name path.
            behaviour.SkipButton = Child("Skip", view);
            behaviour.SkipButton.AddComponent<Button>().onClick.AddListener(behaviour.Skip);
            behaviour.SkipButton.AddComponent<tk2dTextMesh>().text = "Watch a video: 2 hours sooner";
        }

        private static void Pause(GameObject ui)
        {
            var view = View(ui, "PauseView");
            Child("Title", view).AddComponent<tk2dTextMesh>().text = "Pause";
            Button(view, "Back", "PauseView.Back", "Continue");
        }

        private static void Message(GameObject ui)
        {
            var view = View(ui, "RateUsView");
            Text(view, "Title", "RateUsView.Title");
            Text(view, "Text", "RateUsView.Text");
            // These buttons take no label of their own; their texts come from bound Label
            // children.
            Text(Button(view, "Cancel", "RateUsView.Cancel", null), "Label", "RateUsView.CancelText");
            Text(Button(view, "Ok", "RateUsView.Ok", null), "Label", "RateUsView.OkText");
        }

        private static void EditorPanel()
        {
            // The editor panel sits on its own canvas with its own binding root. The combo,
            // dropdown, input and toggle commands find its widgets by name.
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<EasyBindingRoot>();
            var panel = Child("Panel", canvas);
            Child("Text", panel).AddComponent<Text>();
            foreach (var combo in new[] {"ComboBox", "SideComboBox", "SizeComboBox", "ModeComboBox", "SaveComboBox", "GridShapeComboBox"})
                Child(combo, panel).AddComponent<ComboBox>();
            Child("SideDropdown", panel).AddComponent<Dropdown>();
            Child("GridFormDropdown", panel).AddComponent<Dropdown>();
            Child("InputField", panel).AddComponent<InputField>();
            Child("Toggle", panel).AddComponent<Toggle>();
            var palette = Child("ColorPalette", panel);
            // Adds six dropdowns, Color1Dropdown to Color6Dropdown, under ColorPalette.
            for (var i = 1; i <= 6; i++) Child("Color" + i + "Dropdown", palette).AddComponent<Dropdown>();
            UiButton(palette, "ApplyColor", "EditorPanelView.ApplyColor");
            UiButton(panel, "SaveButton", "EditorPanelView.SaveNew");
            UiButton(panel, "Load", "EditorPanelView.Load");
            UiButton(panel, "Generate", "EditorPanelView.Generate");
            UiButton(panel, "Paint", "EditorPanelView.Paint");
        }

        /// <summary>A cell with the children the cell views look up.</summary>
        private static GameObject CellPrefab(string name, bool triangle) => Prefab(name, cell =>
        {
            // Every cell gets a Cube1 background, four ShapeParts children Part0 to Part3, and
            // marks whose sprite names equal their own names.
            Child("Bg", cell).AddComponent<tk2dSprite>().SetSprite("Cube1");
            var parts = Child("ShapeParts", cell);
            for (var i = 0; i < 4; i++) Child("Part" + i, parts).AddComponent<tk2dSprite>();
            foreach (var mark in new[] {"Bounds", "IsClosed", "IsNew", "IsFixed"}) Child(mark, cell).AddComponent<tk2dSprite>().SetSprite(mark);
            Child("NumberText", cell).AddComponent<tk2dTextMesh>();
            // Square and hex cells stop here; triangle cells also get Bg1 and an empty Connected
            // child.
            if (!triangle) return;
            Child("Bg1", cell).AddComponent<SpriteRenderer>();
            Child("Connected", cell);
        });

        /// <summary>A list item: a Unity UI button with the named texts or marks.</summary>
        private static GameObject Item(string name, params string[] children) => Prefab(name, item =>
        {
            item.AddComponent<Button>();
            foreach (var child in children)
            {
                var go = Child(child, item);
                // Completed gets an Image, which Printer reads only by whether it is active. Every
                // other child is a Text, and Printer joins those texts into the item line.
                if (child == "Completed") go.AddComponent<Image>();
                else go.AddComponent<Text>();
            }
        });

        private static GameObject Prefab(string name, Action<GameObject> build)
        {
            // The object is made inside an Engine.Prefab() scope and returned as a template. The
            // sound controller, for one, is copied from such a template with Instantiate.
            using (Engine.Prefab())
            {
                var go = new GameObject(name);
                build(go);
                return go;
            }
        }

        private static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local position, rotation and scale as created,
            // relative to the parent.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A screen, hidden until the game opens it.</summary>
        private static GameObject View(GameObject ui, string name)
        {
            var view = Child(name, ui);
            // Every screen starts inactive. Its IsVisible binding is what shows it, and Printer
            // prints that binding as the [Name] header.
            view.SetActive(false);
            Visibility(view, name + ".IsVisible");
            return view;
        }

        private static tk2dVisibilityBinding Visibility(GameObject go, string path) => Bind<tk2dVisibilityBinding>(go, path);

        /// <summary>A Unity UI button, as the screens' buttons are.</summary>
        private static GameObject Button(GameObject parent, string name, string path, string label)
        {
            var go = UiButton(parent, name, path);
            // A null label adds no Text.
            if (label != null) go.AddComponent<Text>().text = label;
            return go;
        }

        private static GameObject Text(GameObject parent, string name, string path)
        {
            var go = Child(name, parent);
            go.AddComponent<tk2dTextMesh>();
            Bind<tk2dTextBinding>(go, path);
            return go;
        }

        private static GameObject UiButton(GameObject parent, string name, string path)
        {
            var go = Child(name, parent);
            // Adds a Unity UI Button with a click binding; Session.Click calls Click on this
            // Button.
            go.AddComponent<Button>();
            Bind<UnityUIOnClickBinding>(go, path);
            return go;
        }

        private static void List(GameObject parent, string name, string path, GameObject prefab)
        {
            var go = Child(name, parent);
            var list = Bind<UnityUIItemsBinding>(go, path);
            // PrefabItem is the template for each item. Printer.Items and Session.Item read the
            // items as children of this object.
            list.PrefabItem = prefab;
            list.ScrollableArea = go.AddComponent<RectTransform>();
        }

        private static T Bind<T>(GameObject go, string path) where T : tk2dBinding
        {
            // Adds the binding and sets its Path, the key that Printer prints and Session.Click
            // matches.
            var binding = go.AddComponent<T>();
            binding.Path = path;
            return binding;
        }
    }
}
