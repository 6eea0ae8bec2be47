// Stand-in for the Unity engine (UnityEngine): resources, sprites, colliders, audio and textures.
// Resources.Load reads Application.dataPath/Resources/NAME.EXT (Unity drops the extension from the
// name) or gives a prefab that the host registered. Art and sound are devices here: a sprite is a
// name, a texture a blank image, and a played clip is logged. Not the engine itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The host registers a prefab under the name the game loads it by.</summary>
        public static void Register(string name, Object asset) => registered[name] = asset;

        internal static void Clear() => registered.Clear();

        /// <summary>
        /// Every file found here becomes a TextAsset, so Load&lt;T&gt; for another type, such as
        /// Sprite or AudioClip, gives null unless a registered object has that type; Unity loads
        /// the asset in its own type.
        /// </summary>
        public static T Load<T>(string name) where T : Object => Load(name) as T;

        public static Object Load(string name)
        {
            if (registered.TryGetValue(name, out var asset)) return asset;
            var folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(name) ?? "");
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(name))
                : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) {name = Path.GetFileName(name)};
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) =>
            Debug.Log("[sound] " + clip.name + " at " + volumeScale.ToString("0.##"));
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    /// <summary>A blank placeholder image of its size; EncodeToPNG gives a valid PNG of it.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }

        /// <summary>
        /// Unity copies screen pixels into the texture here and Apply uploads them, but both bodies
        /// are empty in this stub, so the texture never changes.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (var y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(new byte[width * 3], 0, width * 3);
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] {137, 80, 78, 71, 13, 10, 26, 10}, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 2; // RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var length = new byte[4];
            BigEndian(length, 0, data.Length);
            s.Write(length, 0, 4);
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            var crc = new byte[4];
            BigEndian(crc, 0, (int) Crc32(body));
            s.Write(crc, 0, 4);
        }

        private static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte) (v >> 24);
            b[at + 1] = (byte) (v >> 16);
            b[at + 2] = (byte) (v >> 8);
            b[at + 3] = (byte) v;
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }
    }
}
