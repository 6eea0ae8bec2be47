using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.Domain;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One start of the game in a scene, driven through the player's session with typed commands,
    /// its log captured. Each start is a fresh app: the engine is reset and the platform chosen anew.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public static readonly string Repo = FindRepo();
        private readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public Game(string scene = "Main", string platform = "other", string language = "English", string data = null, string save = null, int pack = 1)
        {
            Data = data ?? NewFolder();
            Assets = Path.Combine(Data, "Assets");
            if (!Directory.Exists(Assets)) CopyFolder(Path.Combine(Repo, "src", "Assets", "Resources"), Path.Combine(Assets, "Resources"));
            if (save != null)
            {
                Directory.CreateDirectory(Path.Combine(Data, "save"));
                File.WriteAllText(Path.Combine(Data, "save", "save.json"), save);
            }
            typeof(Platf).GetField("inst", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Console.SetOut(log);
            Session = new Session(Options.Parse(new[]
            {
                "--scene", scene, "--platform", platform, "--lang", language, "--data", Data, "--assets", Assets, "--pack", pack.ToString(),
            }));
        }

        /// <summary>A new folder's path under the temp folder, for one test's files.</summary>
        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        public string Data { get; }
        public string Assets { get; }
        public Session Session { get; }
        public string Log => log.ToString();
        public Save Save => Main.Instance.save;
        public static Main Main => Main.Instance;

        /// <summary>Runs the commands and gives what they printed.</summary>
        public string Do(params string[] commands)
        {
            var from = log.GetStringBuilder().Length;
            foreach (var command in commands) Session.Run(command);
            return log.ToString().Substring(from);
        }

        public string Screen() => Do("screen");

        /// <summary>Title, pack, level: the board of that level.</summary>
        public string OpenLevel(int pack, int level) => Do("click TitleView.Play", "click PacksView.Pack" + pack, "item LevelsView.Levels " + level);

        /// <summary>Drags each cell of the solution to its slot, as a player would.</summary>
        public string Solve()
        {
            var from = log.GetStringBuilder().Length;
            for (var i = 0; i < Main.jsonLevel.cells.Count; i++)
            {
                var cells = Main.gridSetup.GetCells();
                var j = cells.FindIndex(c => c.jsonCell == Main.jsonLevel.cells[i]);
                if (j != i) Do("drag " + Plain(cells[j].name) + " " + Plain(cells[i].name));
            }
            return log.ToString().Substring(from);
        }

        public static string Plain(string cellName) => cellName.Replace(" ", "").Trim('(', ')');

        public static string Completed(int pack, int count) =>
            string.Join(",", Enumerable.Range(1, count).Select(level => "\"" + pack + "-" + level + "\":{}"));

        public void Dispose()
        {
            Session.Dispose();
            Console.SetOut(console);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        private static string FindRepo()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
