using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.MeldeFen.Common.Utils
{
    /// <summary>JSON through Newtonsoft.Json.</summary>
    public static class FileUtils
    {
        public static string Serialize<T>(this T obj) => JsonConvert.SerializeObject(obj);

        /// <summary>Empty text gives null.</summary>
        public static T Deserialize<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

        public static string SerializeAndEscape(object obj) => Uri.EscapeDataString(obj.Serialize());
    }

    public static class MyFileUtils
    {
        /// <summary>
        /// Writes the object as JSON under Application.persistentDataPath, whole: first to a
        /// temporary file, then moved over the old one.
        /// </summary>
        public static void SafeWriteToFile(this object obj, string path)
        {
            var fullPath = Path.Combine(Application.persistentDataPath, path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllText(fullPath + ".tmp", obj.Serialize());
            File.Move(fullPath + ".tmp", fullPath, true);
        }

        /// <summary>Writes under Application.dataPath/Resources, which only the editor can do.</summary>
        public static void SaveToResources(object obj, string path) =>
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", path), JsonConvert.SerializeObject(obj, Formatting.Indented));

        /// <summary>Reads a file under Application.persistentDataPath; a missing or broken one gives default.</summary>
        public static T LoadAndDeserialize<T>(this string path)
        {
            var fullPath = Path.Combine(Application.persistentDataPath, path);
            if (!File.Exists(fullPath)) return default(T);
            try
            {
                return File.ReadAllText(fullPath).Deserialize<T>();
            }
            catch (JsonException)
            {
                return default(T);
            }
        }

        public static T LoadAndDeserializeFromAsset<T>(this TextAsset asset) => asset.text.Deserialize<T>();
    }
}
