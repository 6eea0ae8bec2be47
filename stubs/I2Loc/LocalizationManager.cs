// Stand-in for the I2 Localization plug-in (I2.Loc), written from this project's callers: it reads
// the game's terms from one table under Resources, I2Languages.csv (a term a row, a column a
// language, the first row naming the languages), and translates into the current language.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;

        static LocalizationManager()
        {
            Engine.OnReset += () => terms = null;
        }

        public static string CurrentLanguage { get; set; } = "English";

        public static List<string> GetAllLanguages(bool skipDisabled = true)
        {
            Load();
            return languages.ToList();
        }

        /// <summary>A term with no text in the current language gives its English text.</summary>
        public static string GetTranslation(string term)
        {
            Load();
            if (!terms.TryGetValue(term, out var row)) return term;
            var column = languages.IndexOf(CurrentLanguage);
            return column >= 0 && column < row.Length && row[column] != "" ? row[column] : row[0];
        }

        private static void Load()
        {
            if (terms != null) return;
            var rows = Resources.Load<TextAsset>("I2Languages").text.Replace("\r", "").Split('\n')
                .Where(line => line != "").Select(Split).ToList();
            languages = rows[0].Skip(1).ToList();
            terms = rows.Skip(1).ToDictionary(r => r[0], r => r.Skip(1).ToArray());
        }

        /// <summary>Comma-separated, a field in quotes when it holds a comma ("" for a quote).</summary>
        private static string[] Split(string line)
        {
            var fields = new List<string>();
            var field = "";
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { field += c; i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { fields.Add(field); field = ""; }
                else field += c;
            }
            fields.Add(field);
            return fields.ToArray();
        }
    }
}
