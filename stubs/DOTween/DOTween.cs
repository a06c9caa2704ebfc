// Stand-in for DOTween (DG.Tweening): tweens registered on creation and moved in the engine's frame loop (start value
// read when a tween first runs, after its delay), eases, delays, From, OnComplete in time order, Complete and Kill.
// A tween whose target object has been destroyed is killed silently.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The eases src uses. 0 is DOTween's unset value, which plays as the default OutQuad; Linear = 1, then In, Out,
    // InOut per family.
    public enum Ease
    {
        Linear = 1,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>
    /// DOTween also has FastBeyond360 (1), which turns past 360 degrees; this stub has no such
    /// mode, so passing 1 plays as an axis-add rotation on world axes.
    /// </summary>
    public enum RotateMode { Fast = 0, WorldAxisAdd = 2, LocalAxisAdd = 3 }

    public class Tween
    {
        internal readonly object target;
        internal readonly float duration, createdAt;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true, started;
        internal Action startup;
        internal Action<float> apply;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            createdAt = Time.time;
            DOTween.tweens.Add(this);
        }

        internal float StartTime { get { return createdAt + delay; } }
        internal float EndTime { get { return createdAt + delay + duration; } }
        // A destroyed or missing target: the tween is dropped silently, as DOTween's safe mode does.
        internal bool TargetGone { get { return target == null || (target is UnityEngine.Object o && o == null); } }

        internal void Begin()
        {
            if (started) return;
            started = true;
            startup?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action makeFrom;

        internal Tweener(object target, float duration) : base(target, duration) { }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        /// <summary>
        /// Shakes draw from this fixed seed, which the engine reset restores, so they repeat the
        /// same way from run to run; DOTween draws from Unity's random generator instead.
        /// </summary>
        static System.Random shakeRandom = new System.Random(7);

        static DOTween()
        {
            Engine.frameHooks.Add(Update);
            Engine.ResetHooks += () => { tweens.Clear(); shakeRandom = new System.Random(7); };
        }

        // The game ignores what Init returns; there is nothing to set up.
        public static void Init() { }

        // Kills the given tween, or every tween on the given target; with complete, they jump to their end first.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            // Tweens carry no id here, so Kill finds a tween only when it is passed itself or its
            // target; DOTween also matches ids set with SetId.
            foreach (Tween t in tweens.Where(t => ReferenceEquals(t, targetOrId) || ReferenceEquals(t.target, targetOrId))
                .OrderBy(t => t.EndTime).ToList())
            {
                if (!t.active) continue;
                count++;
                if (complete) Complete(t);
                else t.active = false;
            }
            return count;
        }

        internal static void Complete(Tween t)
        {
            if (t == null || !t.active) return;
            t.active = false;
            if (t.TargetGone) return;
            try
            {
                t.Begin();
                t.apply(1f);
            }
            catch (Exception e) { Engine.LogException(e); return; }
            Fire(t);
        }

        static void Fire(Tween t)
        {
            try { t.onComplete?.Invoke(); }
            catch (Exception e) { Engine.LogException(e); }
        }

        static void Update()
        {
            float now = Time.time;
            var finished = new List<Tween>();
            foreach (Tween t in tweens.ToList())
            {
                if (!t.active) continue;
                if (t.TargetGone) { t.active = false; continue; }
                if (now < t.StartTime) continue;
                try
                {
                    t.Begin();
                    bool end = now >= t.EndTime || t.duration <= 0f;
                    t.apply(end ? 1f : Evaluate(t.ease, (now - t.StartTime) / t.duration));
                    if (end) finished.Add(t);
                }
                catch (Exception e) { t.active = false; Engine.LogException(e); }
            }
            foreach (Tween t in finished.OrderBy(t => t.EndTime))
            {
                if (!t.active) continue;
                t.active = false;
                Fire(t);
            }
            tweens.RemoveAll(t => !t.active);
        }

        // ---- building tweens -----------------------------------------------------------------------------------

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener(target, duration);
            T start = default(T);
            tw.startup = () => start = get();
            tw.apply = f => set(lerp(start, end, f));
            tw.makeFrom = () =>
            {
                T current = get();
                start = end;
                end = current;
                tw.started = true;
                set(start);
            };
            return tw;
        }

        internal static float Lerp(float a, float b, float f) { return a + (b - a) * f; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float f) { return new Vector2(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f)); }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f)); }
        internal static Color Lerp(Color a, Color b, float f) { return new Color(Lerp(a.r, b.r, f), Lerp(a.g, b.g, f), Lerp(a.b, b.b, f), Lerp(a.a, b.a, f)); }

        static float LerpAngle(float a, float b, float f) { return a + ((((b - a) % 360f) + 540f) % 360f - 180f) * f; }

        internal static Vector3 Snap(Vector3 v, bool snap) { return snap ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v; }
        internal static Vector2 Snap(Vector2 v, bool snap) { return snap ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v; }

        internal static Tweener Fade(object target, Func<Color> get, Action<Color> set, float end, float duration)
        {
            return Make(target, () => get().a, a => { Color c = get(); set(new Color(c.r, c.g, c.b, a)); }, end, duration, Lerp);
        }

        internal static Tweener Rotate(Transform t, Vector3 end, float duration, RotateMode mode, bool local)
        {
            Func<Quaternion> get = () => local ? t.localRotation : t.rotation;
            Action<Quaternion> set = q => { if (local) t.localRotation = q; else t.rotation = q; };
            if (mode == RotateMode.Fast)
                return Make(t, () => get().eulerAngles, v => set(Quaternion.Euler(v)), end, duration,
                    (a, b, f) => new Vector3(LerpAngle(a.x, b.x, f), LerpAngle(a.y, b.y, f), LerpAngle(a.z, b.z, f)));
            // Axis-add modes turn by the given angles on top of the start rotation, on its own or on the world axes.
            return Make(t, get, set, Quaternion.identity, duration, (a, b, f) =>
                mode == RotateMode.LocalAxisAdd ? a * Quaternion.Euler(end * f) : Quaternion.Euler(end * f) * a);
        }

        // Moves localPosition by an offset that is zero at both ends.
        internal static Tweener Offset(Transform t, float duration, bool snapping, Func<float, Vector3> offset)
        {
            return Make(t, () => t.localPosition, p => t.localPosition = Snap(p, snapping), default(Vector3), duration,
                (a, b, f) => a + (f >= 1f ? default(Vector3) : offset(f)));
        }

        internal static Tweener Punch(Transform t, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping)
        {
            float waves = Math.Max(1f, vibrato * duration);
            return Offset(t, duration, snapping, f =>
            {
                float s = (float)Math.Sin(f * waves * Math.PI);
                return punch * ((s < 0f ? s * elasticity : s) * (1f - f));
            });
        }

        internal static Tweener Shake(Transform t, float duration, float strength, int vibrato, bool snapping, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                double angle = shakeRandom.NextDouble() * 2.0 * Math.PI;
                float amp = strength * (fadeOut ? 1f - (float)i / n : 1f);
                points[i] = new Vector3((float)Math.Cos(angle) * amp, (float)Math.Sin(angle) * amp, 0f);
            }
            return Offset(t, duration, snapping, f =>
            {
                float x = f * n;
                int i = Math.Min((int)x, n - 1);
                return Lerp(points[i], points[i + 1], x - i);
            });
        }

        // ---- eases ---------------------------------------------------------------------------------------------

        internal static float Evaluate(Ease ease, float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));
            if (ease == Ease.Linear) return t;
            int i = (int)ease - (int)Ease.InSine;
            if (i < 0 || i > (int)Ease.InOutBounce - (int)Ease.InSine) i = (int)Ease.OutQuad - (int)Ease.InSine;
            int family = i / 3;
            switch (i % 3)
            {
                case 0: return EaseIn(family, t);
                case 1: return 1f - EaseIn(family, 1f - t);
                default: return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
            }
        }

        // The "in" curve of each family (sine, quad, cubic, quart, quint, expo, circ, elastic, back, bounce).
        static float EaseIn(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2.0);
                case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1f));
                case 6: return 1f - (float)Math.Sqrt(1f - t * t);
                case 7: return t <= 0f ? 0f : (float)(-Math.Pow(2.0, 10.0 * (t - 1f)) * Math.Sin((t - 1.075) * 2.0 * Math.PI / 0.3));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1f - BounceOut(1f - t);
            }
        }

        static float BounceOut(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1f / d) return k * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) { DOTween.Complete(t); }
    }

    public static class TweenSettingsExtensions
    {
        public static T From<T>(this T t) where T : Tweener
        {
            t.makeFrom?.Invoke();
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}

// Namespaces src only imports.
namespace DG.Tweening.Core { public static class NamespacePlaceholder { } }
namespace DG.Tweening.Plugins { public static class NamespacePlaceholder { } }
namespace DG.Tweening.Plugins.Options { public static class NamespacePlaceholder { } }
