// Stand-in for the Gamelogic Grids library, written from this project's callers (not the library itself).
// The general helpers: the singleton behaviour, and extension methods on collections and transforms.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic
{
    public class GLMonoBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// Instance is the scene's one T, found on first use and kept. A destroyed one counts as null
    /// (the engine's == says so), so it is looked for again.
    /// </summary>
    public abstract class Singleton<T> : GLMonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>"[a, b]".</summary>
        public static string ListToString<T>(this IEnumerable<T> items) => "[" + string.Join(", ", items) + "]";

        /// <summary>Through UnityEngine.Random, so a seeded game picks the same.</summary>
        public static T RandomItem<T>(this IList<T> items) => items[UnityEngine.Random.Range(0, items.Count)];

        /// <summary>In place. Taking IList makes it win over System.Linq's Shuffle, which copies.</summary>
        public static void Shuffle<T>(this IList<T> items)
        {
            for (var i = items.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                (items[i], items[j]) = (items[j], items[i]);
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> items) => !items.Any();

        /// <summary>The first half; of an odd count, the smaller half.</summary>
        public static IEnumerable<T> TakeHalf<T>(this IEnumerable<T> items)
        {
            var list = items.ToList();
            return list.Take(list.Count / 2);
        }
    }

    public static class TransformExtensions
    {
        public static void SetLocalY(this Transform transform, float y)
        {
            var p = transform.localPosition;
            transform.localPosition = new Vector3(p.x, y, p.z);
        }

        public static void SetLocalZ(this Transform transform, float z)
        {
            var p = transform.localPosition;
            transform.localPosition = new Vector3(p.x, p.y, z);
        }

        public static void SetLocalXYZ(this Transform transform, float x, float y, float z) => transform.localPosition = new Vector3(x, y, z);

        public static void SetLocalRotationZ(this Transform transform, float angle)
        {
            var e = transform.localEulerAngles;
            transform.localEulerAngles = new Vector3(e.x, e.y, angle);
        }

        public static void SetScaleX(this Transform transform, float x)
        {
            var s = transform.localScale;
            transform.localScale = new Vector3(x, s.y, s.z);
        }

        public static void ResetLocal(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = Vector3.one;
        }

        public static void DestroyChildrenImmediate(this Transform transform)
        {
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
    }
}

// Named by `using` in the game (HttpClient.cs, RectGridBehaviour.cs), which needs no type from it.
namespace Gamelogic.Utils
{
}
