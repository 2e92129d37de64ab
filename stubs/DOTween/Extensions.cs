// Stand-in for DOTween (Demigiant): the extension methods the game calls — tween settings
// (SetEase, SetLoops, SetDelay, SetUpdate, From, OnComplete, ...), tween control (Kill, Pause,
// IsPlaying), sequence building (Insert, InsertCallback) and the DO* shortcuts on engine objects.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only the settings listed here exist in this stub, unlike the library's
    /// TweenSettingsExtensions, which also has Append, Join, SetId, SetRelative, OnUpdate and
    /// others.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// The updateType argument is ignored in this stub, unlike the library, which runs the
        /// tween in the Late, Fixed or Manual loop that it names. Here every tween advances in the
        /// driver's Update.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        /// <summary>Plays from the given end value back to the current one; the target jumps there now.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }

        /// <summary>Places a tween in the sequence's timeline; the sequence then controls it.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.Add(atPosition, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween; with complete, it first jumps to its end (firing OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            // As in the library, calls on a null tween are ignored.
            if (t == null || t.nested) return;
            t.DoKill(complete);
        }

        /// <summary>
        /// Pausing here only clears the playing flag, unlike the library, which also fires the
        /// tween's OnPause callback. This stub has no OnPause to set.
        /// </summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null) return t;
            t.playing = false;
            return t;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillByTarget(target, complete);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale,
                x => target.localScale = x, endValue, duration, Interp.V3);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition,
                x => target.localPosition = x, endValue, duration,
                (a, b, p) => snapping ? Interp.Snap(Interp.V3(a, b, p)) : Interp.V3(a, b, p));
        }

        /// <summary>
        /// LocalAxisAdd turns the local rotation by endValue (degrees, may exceed 360); Fast goes
        /// to the local rotation endValue by the shortest way per axis.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Quaternion, Vector3, float, Quaternion> interp;
            if (mode == RotateMode.LocalAxisAdd)
            {
                interp = (s, e, p) => s * Quaternion.Euler(new Vector3(e.x * p, e.y * p, e.z * p));
            }
            else
            {
                interp = (s, e, p) =>
                {
                    Vector3 a = s.eulerAngles;
                    return Quaternion.Euler(new Vector3(a.x + Delta(a.x, e.x) * p, a.y + Delta(a.y, e.y) * p, a.z + Delta(a.z, e.z) * p));
                };
            }
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation,
                x => target.localRotation = x, endValue, duration, interp);
        }

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// Moves the world position to endValue in a straight line while hopping numJumps times
        /// jumpPower high; a sequence, so SetEase shapes the whole jump.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            var move = new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.position,
                x => target.position = x, endValue, duration, (a, b, p) =>
                {
                    float u = p * jumps;
                    u -= (float)Math.Floor(u);
                    if (p >= 1f) u = 0f;
                    Vector3 v = Interp.V3(a, b, p);
                    v = new Vector3(v.x, v.y + jumpPower * 4f * u * (1f - u), v.z);
                    return snapping ? Interp.Snap(v) : v;
                });
            move.ease = Ease.Linear;
            var s = DOTween.Sequence();
            s.target = target;
            s.Insert(0f, move);
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this Material target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration, Interp.Float);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this Image target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration, Interp.Float);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this Text target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration, Interp.Float);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.alpha,
                x => target.alpha = x, endValue, duration, Interp.Float);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, () => target.color,
                x => target.color = x, endValue, duration, Interp.Col);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition,
                x => target.anchoredPosition = x, endValue, duration,
                (a, b, p) => snapping ? Interp.Snap(Interp.V2(a, b, p)) : Interp.V2(a, b, p));
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.horizontalNormalizedPosition,
                x => target.horizontalNormalizedPosition = x, endValue, duration,
                (a, b, p) => snapping ? (float)Math.Round(Interp.Float(a, b, p)) : Interp.Float(a, b, p));
        }
    }
}
