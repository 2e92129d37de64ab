// Stand-in for DOTween (Demigiant): Tween, Tweener, Sequence and TweenerCore, the tween objects
// that move a value over time with easing, delay, loops and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// Every field is internal in this stub, unlike the library's Tween, which exposes public
    /// fields such as target, id and timeScale. Code that reads or sets them does not build here,
    /// and no per-tween timeScale changes the time a tween receives.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal bool isIndependentUpdate;
        /// <summary>
        /// These defaults are fixed in this stub, unlike the library, which takes the starting ease
        /// and autoKill from DOTween.defaultEaseType and DOTween.defaultAutoKill. Those settings
        /// start as OutQuad and true but can be changed.
        /// </summary>
        internal Ease ease = Ease.OutQuad;
        internal bool isFrom;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool isComplete;
        internal bool started;
        internal bool nested;
        internal float elapsed;
        internal int completedLoops;
        internal int creationFrame;
        internal TweenCallback onComplete;
        internal TweenCallback onStepComplete;

        // Time from the tween's start to its end, delay included (one loop when infinite).
        internal float FullDuration
        {
            get { return delay + duration * (loops < 0 ? 1 : loops); }
        }

        internal bool TargetDestroyed()
        {
            return target is UnityEngine.Object o && !o;
        }

        internal virtual void Startup() { }

        // Writes the value for loop k at fraction f (0..1) of that loop.
        internal abstract void ApplyAt(int k, float f);

        /// <summary>
        /// Moves the tween to `time` seconds after its start (delay included), firing its step and
        /// complete callbacks. Returns true when it completes now.
        /// </summary>
        internal bool Goto(float time)
        {
            if (isComplete || !active) return false;
            if (time < delay) return false;
            if (TargetDestroyed()) return false;
            if (!started)
            {
                started = true;
                Startup();
            }
            float p = time - delay;
            bool done = loops >= 0 && p >= duration * loops;
            int k;
            float f;
            if (done)
            {
                k = Math.Max(0, loops - 1);
                f = 1f;
            }
            else if (duration <= 0f)
            {
                k = 0;
                f = 1f;
            }
            else
            {
                k = (int)(p / duration);
                f = (p - k * duration) / duration;
            }
            ApplyAt(k, f);
            int nowCompleted = done ? loops : k;
            while (completedLoops < nowCompleted && active)
            {
                completedLoops++;
                if (onStepComplete != null) onStepComplete();
            }
            if (done)
            {
                isComplete = true;
                playing = false;
                if (onComplete != null) onComplete();
            }
            return done;
        }

        // Back to the start of the first loop (a sequence restarting its children).
        internal void Rewind()
        {
            isComplete = false;
            completedLoops = 0;
            if (started) ApplyAt(0, 0f);
        }

        internal float Progress(int k, float f)
        {
            float p;
            switch (loopType)
            {
                case LoopType.Yoyo:
                    p = k % 2 == 1 ? EaseFunctions.Evaluate(ease, 1f - f) : EaseFunctions.Evaluate(ease, f);
                    break;
                case LoopType.Incremental:
                    p = k + EaseFunctions.Evaluate(ease, f);
                    break;
                default:
                    p = EaseFunctions.Evaluate(ease, f);
                    break;
            }
            return isFrom ? 1f - p : p;
        }

        /// <summary>
        /// Killing fires no OnKill callback in this stub, unlike the library, which calls one when
        /// it is set. This stub has no OnKill at all.
        /// </summary>
        internal virtual void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && !isComplete) Goto(FullDuration);
            active = false;
            playing = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        int lastLoop;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Register(this);
        }

        internal void Add(float at, Tween t, TweenCallback callback)
        {
            var item = new Item { time = at, tween = t, callback = callback };
            if (t != null)
            {
                t.nested = true;
                DOTween.tweens.Remove(t);
                duration = Math.Max(duration, at + t.FullDuration);
            }
            else
            {
                duration = Math.Max(duration, at);
            }
            int i = items.Count;
            while (i > 0 && items[i - 1].time > at) i--;
            items.Insert(i, item);
        }

        internal override void ApplyAt(int k, float f)
        {
            if (k != lastLoop)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    items[i].done = false;
                    if (items[i].tween != null) items[i].tween.Rewind();
                }
                lastLoop = k;
            }
            float pos = EaseFunctions.Evaluate(ease, f) * duration;
            foreach (var item in items.ToArray())
            {
                if (!active) return;
                if (item.done || pos < item.time) continue;
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                }
                else if (item.tween.Goto(pos - item.time) || item.tween.isComplete)
                {
                    item.done = true;
                }
            }
        }

        internal override void DoKill(bool complete)
        {
            if (!active) return;
            base.DoKill(complete);
            foreach (var item in items)
                if (item.tween != null) item.tween.DoKill(false);
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tween that reads a T1 with its getter and writes it with its setter, towards a T2.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T1 startValue;
        internal T2 endValue;
        internal bool startSet;
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Func<T1, T2, float, T1> interp;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T2, float, T1> interp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.interp = interp;
            DOTween.Register(this);
        }

        internal override void Startup()
        {
            if (startSet) return;
            startValue = getter();
            startSet = true;
        }

        internal override void ApplyAt(int k, float f)
        {
            setter(interp(startValue, endValue, Progress(k, f)));
        }

        // From(): the current value becomes the end, the given end the start, applied at once.
        internal override void SetFrom()
        {
            startValue = getter();
            startSet = true;
            isFrom = true;
            if (!TargetDestroyed()) setter(interp(startValue, endValue, 1f));
        }
    }
}
