// Stand-in for the Unity engine (UnityEngine): scene objects, components and their lookups, as the
// game calls them. Instantiate copies an object tree and the serialized fields of its components,
// pointing references inside the tree at the copies, as Unity does. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.destroyed;
            var bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        /// <summary>
        /// Compares references only, so a destroyed object does not equal null here, unlike Unity,
        /// whose Equals counts a destroyed object as null, as its == operator does.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Unity writes the type's full name with its namespace, such as "UnityEngine.GameObject";
        /// this stub writes the short name.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T) Instantiate((Object) original);

        public static Object Instantiate(Object original)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // An object that is neither a GameObject nor a Component comes back as the original
            // itself in this stub, whereas Unity returns a new copy of it.
            if (go == null) return original;

            var map = new Dictionary<Object, Object>();
            var copy = go.CloneTree(map, null);
            copy.name = go.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopySerializedFields((Component) pair.Key, (Component) pair.Value, map);
            Engine.Join(copy);
            return original is GameObject ? copy : map[original];
        }

        private static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var field in type.GetFields(flags))
                {
                    // Fields of plain serializable classes, and a button's persistent click
                    // listeners, are deep-copied by Unity, while this stub leaves the copy with
                    // the value its own field initializer gave it.
                    var serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (!serialized || field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || !Copied(field.FieldType))
                        continue;
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Values, strings, objects and lists of them are copied; anything else, such as a
        /// button's click event, stays the copy's own new one, so listeners added at run time
        /// are not shared.
        /// </summary>
        private static bool Copied(Type type) =>
            type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray ||
            type.IsGenericType && typeof(IList).IsAssignableFrom(type);

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return o != null && map.TryGetValue(o, out var copy) ? copy : value;
            if (value is Array array)
            {
                var copy = (Array) array.Clone();
                for (var i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList) Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>Destroys at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null) Engine.DestroyNow(obj);
        }

        public static Object FindObjectOfType(Type type) => Engine.ActiveComponents(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T) FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.ActiveComponents(typeof(T)).Cast<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        /// <summary>Calls the named method of this behaviour after the delay, by its name.</summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal bool inScene;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform {gameObject = this};
            components.Add(transform);
            if (!Engine.BuildingPrefab) Engine.Join(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Activated(this);
        }

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component) Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (inScene && activeInHierarchy) Engine.Awake(component);
            return component;
        }

        internal IEnumerable<Component> Components => components;

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, result, includeInactive);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> result, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in go.transform.Children) Collect(child.gameObject, result, includeInactive);
        }

        /// <summary>
        /// A path with '/' starts at a root object and goes on by child names. Only active objects
        /// are found, as in Unity.
        /// </summary>
        public static GameObject Find(string path)
        {
            var names = path.Trim('/').Split('/');
            foreach (var root in Engine.Roots.Where(r => r.name == names[0]))
            {
                var found = names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            if (names.Length > 1) return null;
            return Engine.AllObjects.FirstOrDefault(g => g.name == path && g.activeInHierarchy);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject copy;
            using (Engine.Prefab())
            {
                copy = new GameObject(name) {active = active};
            }
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyLocal(transform);
            copy.transform.AttachTo(parent);
            foreach (var component in components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var clone = (Component) Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.Children.ToList()) child.gameObject.CloneTree(map, copy.transform);
            return copy;
        }

        internal void RemoveComponent(Component c) => components.Remove(c);
    }
}
