/*
 * Runs the game from typed commands. Options.Parse reads the command-line pairs. The Session
 * constructor resets the engine, sets Application's static settings from the options, builds the
 * scene and runs frames until it settles. Run splits each line into a command, an argument and the
 * rest. It turns each command into a call or into Input state, then runs frames until no engine
 * work, tween or page reply waits. A WebPage exists only on the WebGL platform, and its replies
 * run at the start of each frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts;
using Assets.TK2DEasyBinding.Bindings;
using DG.Tweening;
using GooglePlayGames;
using Kender.uGUI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Options
    {
        public string Scene = "Main";
        public RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public string Data = "data";
        public string Assets = "src/Assets";
        public SystemLanguage Language = SystemLanguage.English;
        public string PlayerId = "player1";
        public int Pack = 1;

        public static Options Parse(string[] args)
        {
            var o = new Options();
            // Reads flags and values in pairs; a last flag with no value is skipped, since the
            // loop needs i + 1 inside the array.
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--scene": o.Scene = value; break;
                    case "--platform": o.Platform = ParsePlatform(value); break;
                    case "--data": o.Data = value; break;
                    case "--assets": o.Assets = value; break;
                    // Language names match regardless of case, and an unknown name throws from
                    // Enum.Parse.
                    case "--lang": o.Language = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), value, true); break;
                    case "--player-id": o.PlayerId = value; break;
                    case "--pack": o.Pack = int.Parse(value); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            if (o.Scene != "Main" && o.Scene != "Editor") throw new ArgumentException("--scene is Main or Editor");
            return o;
        }

        /// <summary>
        /// A game run is on a player platform, or with "editor" runs as in the Unity editor on this
        /// machine; the Editor scene always runs on the Windows editor platform.
        /// </summary>
        private static RuntimePlatform ParsePlatform(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "android": return RuntimePlatform.Android;
                case "webgl": return RuntimePlatform.WebGLPlayer;
                case "iphone": return RuntimePlatform.IPhonePlayer;
                case "webplayer": return RuntimePlatform.WindowsWebPlayer;
                case "other": return RuntimePlatform.LinuxPlayer;
                case "editor": return RuntimePlatform.LinuxEditor;
                default: throw new ArgumentException("--platform is android, webgl, iphone, webplayer, editor or other");
            }
        }
    }

    /// <summary>
    /// One run of a scene: it builds the scene, then takes one command at a time, running frames
    /// after each until nothing waits on time or the network.
    /// </summary>
    public class Session : IDisposable
    {
        /// <summary>
        /// MinFrames run after most commands. MaxFrames caps a single RunFrames call, so a run that
        /// never goes idle stops there.
        /// </summary>
        private const int MinFrames = 20, MaxFrames = 3000;
        private readonly WebPage page;
        private readonly TextWriter output;

        public Session(Options options, TextWriter output = null)
        {
            this.output = output ?? Console.Out;
            var editor = options.Scene == "Editor";
            Engine.Reset();
            // Editor mode comes on for the Editor scene or the editor platform, but the platform
            // is forced to WindowsEditor only for the Editor scene.
            Application.isEditor = editor || options.Platform == RuntimePlatform.LinuxEditor;
            Application.loadedLevelName = options.Scene;
            Application.platform = editor ? RuntimePlatform.WindowsEditor : options.Platform;
            Application.systemLanguage = options.Language;
            Application.dataPath = Path.GetFullPath(options.Assets);
            Application.persistentDataPath = Path.GetFullPath(Path.Combine(options.Data, "save"));
            // Cleared here; a WebPage, made only on WebGL, sets its own handler.
            Application.ExternalCallHandler = null;
            PlayGamesPlatform.StoreFolder = Path.GetFullPath(Path.Combine(options.Data, "cloud"));
            if (Application.platform == RuntimePlatform.WebGLPlayer) page = new WebPage(Path.Combine(options.Data, "server"), options.PlayerId);
            SceneBuilder.Build(editor, options.Pack);
            RunFrames(MinFrames);
        }

        public WebPage Page => page;

        public void Dispose() => page?.Dispose();

        /// <summary>Runs at least n frames, and on until nothing waits; a frame waiting on the network sleeps a little.</summary>
        public void RunFrames(int n)
        {
            // With n = 20, the first 20 frames always run. After that the loop goes on only while
            // the engine, a tween or the page is busy, and never past 3000 frames in all, so
            // frames 5000 runs 3000.
            for (var i = 0; i < MaxFrames && (i < n || Engine.Busy || DOTween.TotalPlayingTweens() > 0 || page != null && page.Busy); i++)
            {
                // Replies run before the frame, so a call the game made in one frame is answered
                // in the next one, after the call has returned.
                page?.RunReplies();
                Engine.Frame();
                // Only the frames beyond n sleep, and each for 1 ms.
                if (i >= n) Thread.Sleep(1);
            }
        }

        /// <summary>Runs one typed command; false once it is quit. A command that fails says why.</summary>
        public bool Run(string line)
        {
            try
            {
                return Execute(line);
            }
            catch (Exception e)
            {
                // Reflection wraps what a menu method throws, so the inner message is the one
                // shown. The session goes on after a failure.
                output.WriteLine("cannot " + line.Trim() + ": " + (e.InnerException ?? e).Message);
                return true;
            }
        }

        private bool Execute(string line)
        {
            // A line splits into at most three parts, and the rest keeps its spaces. So "input
            // InputField two words" gives rest "two words", while a cell must be typed without
            // spaces, as 1,0.
            var words = line.Trim().Split(new[] {' '}, 3, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            var arg = words.Length > 1 ? words[1] : null;
            var rest = words.Length > 2 ? words[2] : null;
            switch (words[0])
            {
                case "click": Click(arg); break;
                case "item": Item(arg, int.Parse(rest)); break;
                case "tap": Tap(0, arg); break;
                case "rclick": Tap(1, arg); break;
                // A press and a release, then a full tap, give two clicks on the same cell.
                case "dblclick":
                    Mouse(arg, 0, true, 1);
                    Mouse(arg, 0, false, 1);
                    Tap(0, arg);
                    break;
                case "press": Mouse(arg, 0, true, 1); break;
                case "move": Mouse(arg, 0, true, MinFrames); break;
                case "release": Mouse(arg, 0, false, MinFrames); break;
                // Presses on the first cell, moves to the second with the button held, then
                // releases there.
                case "drag":
                    Mouse(arg, 0, true, 1);
                    Mouse(rest, 0, true, 1);
                    Mouse(rest, 0, false, MinFrames);
                    break;
                case "key": Key(arg); break;
                case "combo": Widget<ComboBox>(arg).Choose(Index(Widget<ComboBox>(arg).Items.Select(i => i.Caption), rest)); break;
                case "dropdown": Widget<Dropdown>(arg).value = Index(Widget<Dropdown>(arg).options.Select(o => o.text), rest); break;
                case "input": Widget<InputField>(arg).text = rest ?? ""; break;
                case "toggle": Widget<Toggle>(arg).isOn = rest == "on"; break;
                // These commands run no extra frames afterwards.
                case "frames": RunFrames(int.Parse(arg)); return true;
                case "menu": typeof(Main).GetMethod(arg).Invoke(Main.Instance, null); break;
                case "screen": Printer.Screen(output); return true;
                case "save": output.WriteLine(JsonConvert.SerializeObject(Main.Instance.save, Formatting.Indented)); return true;
                case "quit": return false;
                default: output.WriteLine("unknown command: " + words[0]); return true;
            }
            // Every other command lets the game settle for at least MinFrames.
            RunFrames(MinFrames);
            return true;
        }

        private static int Index(IEnumerable<string> captions, string choice)
        {
            var list = captions.ToList();
            var index = list.IndexOf(choice);
            // A caption match wins, so with captions 1, 2 and 3 a choice of 2 picks index 1.
            // Otherwise the choice must parse as a number.
            return index >= 0 ? index : int.Parse(choice);
        }

        private static T Widget<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(w => w.name == name) ?? throw new ArgumentException("no widget " + name);

        /// <summary>Clicks the shown buttons bound to the path, or else the shown button "Parent/Name".</summary>
        private void Click(string path)
        {
            // Bound paths are tried first, and the Parent/Name form only when none match. Every
            // match is clicked, and a match without a Button is passed over.
            var targets = UnityEngine.Object.FindObjectsOfType<tk2dBinding>().Where(b => b.Path == path).Select(b => b.gameObject).ToList();
            if (targets.Count == 0)
                targets = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.transform.parent.name + "/" + b.name == path).Select(b => b.gameObject).ToList();
            if (targets.Count == 0) output.WriteLine("nothing shown to click at " + path);
            foreach (var target in targets) target.GetComponent<Button>()?.Click();
        }

        /// <summary>Clicks the n-th item, from 1, of the shown list bound to the path.</summary>
        private void Item(string path, int n)
        {
            // First throws when no list has the path, and GetChild throws for an n past the items;
            // both errors end in a cannot message.
            var list = UnityEngine.Object.FindObjectsOfType<AbstractItemsBinding>().First(b => b.Path == path);
            list.transform.GetChild(n - 1).GetComponent<Button>().Click();
        }

        private void Tap(int button, string cell)
        {
            Mouse(cell, button, true, 1);
            Mouse(cell, button, false, MinFrames);
        }

        /// <summary>Puts the pointer on the named cell of the shown board and holds or releases the button.</summary>
        private void Mouse(string cell, int button, bool held, int frames)
        {
            // With no cell the pointer stays where it was, so press or release alone act at the
            // last position.
            if (cell != null)
            {
                // Both names go through Plain, so (1, 0) on the board matches a typed 1,0.
                var target = Printer.ShownCells().FirstOrDefault(c => Plain(c.name) == Plain(cell)) ?? throw new ArgumentException("no cell " + cell + " shown");
                Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            }
            Input.SetMouseButton(button, held);
            RunFrames(frames);
        }

        /// <summary>A cell's name without its brackets and spaces, as "1,0" for "(1, 0)".</summary>
        private static string Plain(string name) => name.Replace(" ", "").Trim('(', ')');

        /// <summary>Holds the keys (joined by '+') for a frame, then lets them go.</summary>
        private void Key(string keys)
        {
            var codes = keys.Split('+').Select(k => (KeyCode) Enum.Parse(typeof(KeyCode), k, true)).ToList();
            // The keys are held for exactly one frame; the frames that Execute runs afterwards see
            // them released.
            codes.ForEach(k => Input.SetKey(k, true));
            RunFrames(1);
            codes.ForEach(k => Input.SetKey(k, false));
        }
    }
}
