// Stand-in for the Unity engine (UnityEngine): the scene and its frame loop, which Unity runs and
// this project's host (player/) drives. Awake when a component joins an active object, Start before
// its first Update, Update each frame (from the next one for what an Update enables), Invoke after
// its delay, coroutines (null, WaitForEndOfFrame, a WWW or another coroutine) and Destroy at the end
// of the frame. The messages are called by name, private ones too, as Unity does; an exception in
// one is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static int prefabDepth;

        /// <summary>One frame's step of Time.time.</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Raised by Reset, so that the stand-ins of outside services start anew too.</summary>
        public static event Action OnReset;

        public static int FrameCount { get; private set; }

        internal static bool BuildingPrefab => prefabDepth > 0;
        internal static IEnumerable<GameObject> Roots => objects.Where(o => !o.destroyed && o.transform.parent == null).ToList();
        internal static IEnumerable<GameObject> AllObjects => objects.Where(o => !o.destroyed).ToList();

        /// <summary>Objects made inside this scope are assets (prefabs): outside the scene, never updated.</summary>
        public static IDisposable Prefab()
        {
            prefabDepth++;
            return new Scope();
        }

        private class Scope : IDisposable
        {
            public void Dispose() => prefabDepth--;
        }

        /// <summary>True while something still waits on time or the network: tweens aside.</summary>
        public static bool Busy => invokes.Count > 0 || routines.Count > 0;

        public static void Reset()
        {
            foreach (var o in objects) o.destroyed = true;
            foreach (var b in behaviours) b.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            routines.Clear();
            toDestroy.Clear();
            Time.time = 0;
            FrameCount = 0;
            Input.Clear();
            Resources.Clear();
            OnReset?.Invoke();
        }

        internal static void Join(GameObject go)
        {
            if (go.inScene) return;
            go.inScene = true;
            objects.Add(go);
            foreach (var c in go.Components.OfType<MonoBehaviour>()) behaviours.Add(c);
            foreach (var child in go.transform.Children) Join(child.gameObject);
            if (go.transform.parent == null || go.transform.parent.gameObject.inScene) Activated(go);
        }

        internal static void Activated(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy) return;
            foreach (var c in go.Components.ToList()) Awake(c);
            foreach (var child in go.transform.Children.ToList()) Activated(child.gameObject);
        }

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            if (!behaviours.Contains(mb)) behaviours.Add(mb);
            mb.awoken = true;
            Call(mb, "Awake");
        }

        internal static IEnumerable<Component> ActiveComponents(Type type) =>
            objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.Components).Where(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>Runs one frame: Start, Update, due invokes, coroutines, end of frame, destroys.</summary>
        public static void Frame()
        {
            Time.time += FrameTime;
            FrameCount++;

            var live = behaviours.Where(b => !b.destroyed).ToList();
            foreach (var b in live.Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                Call(b, "Start");
            }
            var updating = live.Where(b => b.started && b.isActiveAndEnabled).ToList();
            foreach (var b in updating.Where(b => !b.destroyed && b.isActiveAndEnabled)) Call(b, "Update");

            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.target.destroyed) Call(inv.target, inv.method);
            }

            Step(r => !(r.waitingOn is WaitForEndOfFrame));
            Step(r => r.waitingOn is WaitForEndOfFrame);

            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
        }

        private static void Step(Func<Routine, bool> which)
        {
            foreach (var r in routines.Where(which).ToList())
            {
                if (r.owner.destroyed) { routines.Remove(r); continue; }
                if (r.IsWaiting || (r.waitingOn == null && r.frame == FrameCount)) continue;
                Advance(r);
            }
        }

        private static void Advance(Routine r)
        {
            r.frame = FrameCount;
            try
            {
                if (r.routine.MoveNext())
                {
                    var current = r.routine.Current;
                    r.waitingOn = current is IEnumerator nested && !(current is CustomYieldInstruction) ? StartCoroutine(r.owner, nested) : current;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            routines.Remove(r);
            r.coroutine.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine {owner = owner, routine = routine, coroutine = new Coroutine()};
            routines.Add(r);
            Advance(r);
            return r.coroutine;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) =>
            invokes.Add(new Invocation {target = target, method = method, time = Time.time + delay});

        internal static void DestroyLater(Object o)
        {
            if (!toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (var child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
                // Unity calls OnDestroy on each behaviour it destroys; this stub only marks
                // components destroyed and sends them no message.
                foreach (var c in go.Components) c.destroyed = true;
                go.transform.AttachTo(null);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                c.gameObject.RemoveComponent(c);
            }
            o.destroyed = true;
        }

        private static void Call(MonoBehaviour target, string method)
        {
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    // The return value is dropped. Unity runs an IEnumerator Start as a coroutine,
                    // but here calling it only builds the iterator, so none of its body runs.
                    m.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public object waitingOn;
            public Coroutine coroutine;
            public int frame;

            public bool IsWaiting =>
                waitingOn is CustomYieldInstruction c ? c.keepWaiting :
                waitingOn is Coroutine co && !co.done;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Unity gives the real duration of the last frame. Here deltaTime is always one sixtieth
        /// of a second, the same step Frame adds to time.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }
}
