/*
 * Exercises the binding components and a few small scripts by running them in the test engine and
 * checking the state they leave. Each binding sits on its own child of a root that carries
 * EasyBindingRoot. Each is given the path "Bound." plus a member name, so that an EasyBinding call
 * with a lambda such as () => Bound.Text is expected to reach it. The test then fires clicks and
 * reads each component back. The other tests step ProtobufTest and LoadingTest through engine
 * frames, or check enum, singleton and sprite-size helpers. All tests here share the xunit
 * collection "Engine", so they do not run in parallel with one another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using Assets.TK2DEasyBinding.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Its fields are only named inside expression lambdas passed to EasyBinding; nothing shown
    /// assigns them. The member name in each lambda matches the path suffix that Bind gives a
    /// component.
    /// </summary>
    public static class Bound
    {
        public static object Text, Fixed, Color, SpriteColor, Shown, Hidden, Collider, Click, Down, Release, Bar, Scale, Drag, List, UiClick;
    }

    /// <summary>Every binding set by its path, and the small scripts.</summary>
    [Collection("Engine")]
    public class PartsTests
    {
        /// <summary>
        /// Creates one child object per member under root and adds the listed component types
        /// before the binding itself, so those components already exist when the binding is added.
        /// Path is set only afterwards, and the binding is returned so its components can be
        /// asserted on later.
        /// </summary>
        private static T Bind<T>(GameObject root, string member, params Type[] with) where T : tk2dBinding
        {
            var go = new GameObject(member);
            go.transform.SetParent(root.transform);
            foreach (var type in with) go.AddComponent(type);
            var binding = go.AddComponent<T>();
            binding.Path = "Bound." + member;
            return binding;
        }

        [Fact]
        public void EveryBindingDoesItsJobWhenSetByPath()
        {
            Engine.Reset();
            var root = new GameObject("UI");
            root.AddComponent<EasyBindingRoot>();
            var text = Bind<tk2dTextBinding>(root, "Text", typeof(tk2dTextMesh));
            var fixedWidth = Bind<tk2dTextFixedWidthBinding>(root, "Fixed", typeof(tk2dTextMesh));
            // Five characters wide; the ten-character text set later should halve the x scale.
            fixedWidth.fixedWidthText = "12345";
            var color = Bind<tk2dColorBinding>(root, "Color", typeof(tk2dTextMesh));
            var spriteColor = Bind<tk2dSpriteColorBinding>(root, "SpriteColor", typeof(tk2dSprite));
            var shown = Bind<tk2dVisibilityBinding>(root, "Shown");
            var hidden = Bind<tk2dVisibilityBinding>(root, "Hidden");
            // Inverted here means SetVisible(true) is expected to leave this object inactive,
            // while Value() still reports true.
            hidden.Inverted = true;
            var collider = Bind<tk2dEnableBoxColliderBinding>(root, "Collider", typeof(BoxCollider));
            // Inverted, so setting true is expected to disable the BoxCollider.
            collider.Inverted = true;
            var click = Bind<tk2dOnClickBinding>(root, "Click", typeof(tk2dUIItem));
            var down = Bind<tk2dOnDownBinding>(root, "Down", typeof(tk2dUIItem));
            var release = Bind<tk2dOnReleaseBinding>(root, "Release", typeof(tk2dUIItem));
            var bar = Bind<tk2dProgressBarBinding>(root, "Bar", typeof(tk2dUIProgressBar));
            var scale = Bind<tk2dTransformScaleBinding>(root, "Scale");
            var drag = Bind<tk2dUIDragItemBinding>(root, "Drag");
            // The drag item is added and assigned by hand rather than through Bind's type list, so
            // Component is set before any value arrives.
            drag.Component = drag.gameObject.AddComponent<tk2dUIDragItem>();
            var list = Bind<UnityUIItemsBinding>(root, "List", typeof(RectTransform));
            // The list's own RectTransform doubles as the scrollable area whose height is checked
            // at the end.
            list.ScrollableArea = list.GetComponent<RectTransform>();
            using (Engine.Prefab()) list.PrefabItem = new GameObject("Item");
            var uiClick = Bind<UnityUIOnClickBinding>(root, "UiClick", typeof(Button));
            var binding = new GameObject("EasyBinding").AddComponent<EasyBinding>();

            var calls = new List<string>();
            binding.SetText(() => Bound.Text, null);
            binding.SetText(() => Bound.Fixed, "1234567890");
            binding.Set(() => Bound.Color, UnityEngine.Color.red);
            binding.Set(() => Bound.SpriteColor, UnityEngine.Color.blue);
            binding.SetVisible(() => Bound.Shown, true);
            binding.SetVisible(() => Bound.Hidden, true);
            binding.Set(() => Bound.Collider, true);
            // Two handlers are set on the same button but only "click" is expected in calls, so
            // the second SetOnClick must replace the first rather than add to it.
            binding.SetOnClick(() => Bound.Click, () => calls.Add("old"));
            binding.SetOnClick(() => Bound.Click, () => calls.Add("click"));
            // The cast gives the lambda a delegate type; without it a lambda cannot be passed
            // where the value parameter is not already a delegate type.
            binding.Set(() => Bound.Down, (Action) (() => calls.Add("down")));
            binding.Set(() => Bound.Release, (Action) (() => calls.Add("release")));
            binding.Set(() => Bound.Bar, 0.25f);
            binding.Set(() => Bound.Scale, "0.5");
            binding.Set(() => Bound.Drag, false);
            binding.Set(() => Bound.List, new List<Action<GameObject>> {item => item.name = "a", item => item.name = "b", item => item.name = "c"});
            // The list is set twice: three builders, then two. Only "d" and "e" are expected as
            // children, so the second set must leave exactly two items, each named by its own
            // action.
            binding.Set(() => Bound.List, new List<Action<GameObject>> {item => item.name = "d", item => item.name = "e"});
            // The static hook is set before the bound handler. Both fire on the one Button click,
            // and "optional" is expected before "ui".
            UnityUIOnClickBinding.onClickOptional = () => calls.Add("optional");
            binding.SetOnClick(() => Bound.UiClick, () => calls.Add("ui"));
            // Each tk2dUIItem click is expected to record exactly one entry, in the order click,
            // down, release.
            foreach (var item in new tk2dBinding[] {click, down, release}) item.GetComponent<tk2dUIItem>().Click();
            uiClick.GetComponent<Button>().Click();

            // A null text reads back as the empty string.
            Assert.Equal("", text.Value());
            // Worked number: the fixed width "12345" has 5 characters and the text "1234567890"
            // has 10, so 5 / 10 = 0.5, compared to three decimal places.
            Assert.Equal(0.5f, fixedWidth.GetComponent<tk2dTextMesh>().scale.x, 3);
            Assert.Equal(UnityEngine.Color.red.r, color.GetComponent<tk2dTextMesh>().color.r);
            Assert.Equal(UnityEngine.Color.blue.b, spriteColor.GetComponent<tk2dSprite>().color.b);
            Assert.Equal((true, false, true), (shown.gameObject.activeSelf, hidden.gameObject.activeSelf, hidden.Value()));
            Assert.False(collider.GetComponent<BoxCollider>().enabled);
            Assert.Equal(new[] {"click", "down", "release", "optional", "ui"}, calls);
            Assert.Equal(0.25f, bar.GetComponent<tk2dUIProgressBar>().Value);
            // The string "0.5" scales x and y, while z stays 1.
            Assert.Equal(new Vector3(0.5f, 0.5f, 1), scale.transform.localScale);
            Assert.False(drag.Component.enabled);
            Assert.Equal(new[] {"d", "e"}, Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).name));
            // With two items the second sits at y = -200 and the area is 400 high, consistent with
            // 200 units per item: 1 × -200 and 2 × 200.
            Assert.Equal(-200, list.transform.GetChild(1).localPosition.y);
            Assert.Equal(400, list.ScrollableArea.sizeDelta.y);
        }

        [Fact]
        public void ProtobufTestRoundTripsAPersonAndReadsAPack()
        {
            var folder = Game.NewFolder();
            Directory.CreateDirectory(folder);
            // The level pack is copied under the name levels-1.json into the folder that becomes
            // the working directory while the script runs.
            File.Copy(Path.Combine(Game.Repo, "src", "Assets", "Resources", "levels-1.json.bin.bytes"), Path.Combine(folder, "levels-1.json"));
            var log = new StringWriter();
            // The console writer and working directory are saved so the finally block can restore
            // them. Otherwise later tests would write into this log and run in the temporary
            // folder.
            var console = Console.Out;
            var cwd = Directory.GetCurrentDirectory();
            try
            {
                Console.SetOut(log);
                Directory.SetCurrentDirectory(folder);
                Engine.Reset();
                var test = new GameObject("Test").AddComponent<ProtobufTest>();
                // The first frame lets the new component start. The second gives the zero-delay
                // Invoke of StartTest its turn.
                Engine.Frame();
                test.Invoke("StartTest", 0);
                Engine.Frame();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Console.SetOut(console);
            }
            Assert.Contains("read + deserialize from protobuf: ", log.ToString());
            Assert.Contains("deserialized name: Fred", log.ToString());
        }

        [Fact]
        public void LoadingTestMakesTheSoundControllerASecondAfterStart()
        {
            using (var game = new Game())
            {
                new GameObject("Loading").AddComponent<LoadingTest>();
                // After 55 frames exactly one SoundController exists, and ten frames later a
                // second one has appeared.
                for (var i = 0; i < 55; i++) Engine.Frame();
                Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundController>());
                for (var i = 0; i < 10; i++) Engine.Frame();
                Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SoundController>().Length);
            }
        }

        [Fact]
        public void TheSmallHelpersDoWhatTheirNamesSay()
        {
            // The values are expected in the enum's declaration order.
            Assert.Equal(new[] {Mode.Normal, Mode.Rotatable, Mode.Fixed}, EnumUtil.GetValues<Mode>());
            Assert.Same(SimpleSingleton<List<int>>.Instance, SimpleSingleton<List<int>>.Instance);

            Engine.Reset();
            var sprite = new GameObject("Sprite").AddComponent<tk2dSprite>();
            // Worked numbers: the source is 256 × 256, so SetSize(128, 64) gives scales 128/256 =
            // 0.5 and 64/256 = 0.25. AdjustSizeToSquare(64) then gives 64/256 = 0.25 on both axes,
            // with z kept at 1.
            Assert.Equal(new Vector2(256, 256), sprite.GetSourcePixelSize());
            sprite.SetSize(new Vector2(128, 64));
            Assert.Equal(new Vector3(0.5f, 0.25f, 1), sprite.scale);
            sprite.AdjustSizeToSquare(64);
            Assert.Equal(new Vector3(0.25f, 0.25f, 1), sprite.scale);
        }
    }
}
