// Stand-in for DOTween (Demigiant): the DOTween entry class, its enums and delegates, and the hidden
// component whose Update drives every tween on the engine's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eight ease types exist in this stub, unlike the library's Ease enum, which has
    /// many more (the In, Out and InOut form of each curve, Flash and others), so code that names
    /// any other type does not build here.
    /// </summary>
    public enum Ease { Linear, InSine, InOutSine, OutQuad, OutCubic, OutCirc, OutBack, OutBounce }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, LocalAxisAdd }

    /// <summary>
    /// Only Normal exists in this stub, unlike the library, which also has Late, Fixed and Manual.
    /// Here every tween advances in the one driver Update.
    /// </summary>
    public enum UpdateType { Normal }

    /// <summary>
    /// Only To and Sequence are offered in this stub, unlike the library's DOTween class, which
    /// also has Init, KillAll, global defaults such as defaultEaseType, and more.
    /// </summary>
    public static class DOTween
    {
        // Root tweens (not nested in a sequence) that the driver advances.
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        /// <summary>A tween from startValue to endValue that only writes through the setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, FloatOptions>(null, () => startValue, setter, endValue, duration, Interp.Float);
            t.startValue = startValue;
            t.startSet = true;
            return t;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Adds a new root tween; (re)creates the driver when missing, e.g. after EngineLoop.Reset.
        internal static void Register(Tween t)
        {
            if (ReferenceEquals(driver, null) || !driver)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                driver = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            t.creationFrame = Time.frameCount;
            tweens.Add(t);
        }

        internal static void OnDriverDestroyed(DOTweenComponent c)
        {
            if (driver != c) return;
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
            driver = null;
        }

        // One update of every root tween: scaled time, or unscaled for SetUpdate(true). A tween
        // first moves on the frame after the one it was created in.
        internal static void Update()
        {
            var snapshot = tweens.ToArray();
            foreach (var t in snapshot)
            {
                if (!t.active || t.nested || !t.playing) continue;
                if (t.creationFrame == Time.frameCount) continue;
                if (t.TargetDestroyed())
                {
                    t.Kill(false);
                    continue;
                }
                t.elapsed += t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                bool done = t.Goto(t.elapsed);
                if (done && t.autoKill) t.Kill(false);
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        // Kills the root tweens whose target is the given object.
        internal static int KillByTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && !t.nested && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    internal static class Interp
    {
        public static float Float(float a, float b, float p) { return a + (b - a) * p; }

        public static Vector2 V2(Vector2 a, Vector2 b, float p)
        {
            return new Vector2(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p);
        }

        public static Vector3 V3(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        public static Color Col(Color a, Color b, float p)
        {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }

        public static Vector2 Snap(Vector2 v) { return new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)); }

        public static Vector3 Snap(Vector3 v) { return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)); }
    }

    internal static class EaseFunctions
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - u * u)); }
                case Ease.OutBack:
                {
                    const float c1 = 1.70158f, c3 = c1 + 1f;
                    float u = t - 1f;
                    return 1f + c3 * u * u * u + c1 * u * u;
                }
                case Ease.OutBounce: return OutBounce(t);
                default: return t;
            }
        }

        static float OutBounce(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1f / d1) return n1 * t * t;
            if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
            if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
            t -= 2.625f / d1;
            return n1 * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The hidden "[DOTween]" object's component: advances all tweens each Update.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }

        void OnDestroy()
        {
            DOTween.OnDriverDestroyed(this);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
