// Stand-in for DOTween (DG.Tweening), written from this project's callers: tweens advance with the
// engine's frame time and apply their values, wait their delay, then call OnComplete at the end.
// A hidden scene object runs them each frame, as DOTween's own does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    public class Tweener
    {
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private TweenCallback onComplete;
        private float delay, elapsed;
        internal readonly float duration;

        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        public Tweener SetDelay(float seconds)
        {
            delay = seconds;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Moves the tween on by one frame; true once it has completed.</summary>
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return false;
            if (apply == null) apply = begin();
            var t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            apply(t);
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            Engine.OnReset += tweens.Clear;
        }

        public static int TotalPlayingTweens() => tweens.Count;

        internal static void Add(Tweener t)
        {
            if (UnityEngine.Object.FindObjectOfType<DOTweenComponent>() == null) new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            tweens.Add(t);
        }

        internal static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                bool done;
                try
                {
                    done = t.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done) tweens.Remove(t);
            }
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            new Tweener(duration, () =>
            {
                var from = getter().a;
                return t =>
                {
                    var c = getter();
                    c.a = Mathf.Lerp(from, endValue, t);
                    setter(c);
                };
            });
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(duration, () =>
            {
                var from = target.position;
                return t => target.position = Vector3.Lerp(from, endValue, t);
            });

        /// <summary>Shakes about the start with a strength that dies down, and ends at the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            new Tweener(duration, () =>
            {
                var from = target.localPosition;
                return t =>
                {
                    var fade = t >= 1 ? 0 : 1 - t;
                    // Unlike DOTween, which shakes in random directions, this stub ignores
                    // randomness, snapping and fadeOut. It swings along strength by a sine,
                    // vibrato half-swings over the duration, and always fades linearly back to the
                    // start.
                    var swing = Mathf.Sin(t * vibrato * Mathf.PI) * fade;
                    target.localPosition = from + strength * swing;
                };
            });

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
    }
}
