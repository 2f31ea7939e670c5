// Stand-in for DOTween (DG.Tweening): tweens and sequences, run by the engine stand-in's frame loop (Engine.OnFrame).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal bool playing = true, done, nested;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        // Runs dt seconds; returns the time left over once the tween has reached its end, or -1 while it runs.
        internal abstract float Run(float dt);

        internal virtual bool TargetGone { get { return (object)target != null && target == null; } }

        internal float Advance(float dt)
        {
            float left = Run(dt);
            if (left >= 0 && !done)
            {
                done = true;
                if (onComplete != null) onComplete();
            }
            return left;
        }
    }

    public class Tweener : Tween
    {
        float duration, elapsed;
        Func<Action<float>> startup;
        Action<float> setter;

        // startup reads the start value when the tween first runs and returns the setter for an eased 0..1 position.
        internal static Tweener Make(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            var t = new Tweener { target = target, duration = duration, startup = startup };
            TweenManager.Add(t);
            return t;
        }

        internal override float Run(float dt)
        {
            if (setter == null) setter = startup();
            elapsed += dt;
            if (elapsed >= duration)
            {
                setter(1f);
                return elapsed - duration;
            }
            setter(EaseManager.Evaluate(ease, elapsed, duration));
            return -1f;
        }

        internal static float Lerp(float from, float to, float k, bool snapping = false)
        {
            float v = k >= 1f ? to : from + (to - from) * k;
            return snapping ? Mathf.Round(v) : v;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int index;

        public Sequence Append(Tween t)
        {
            t.nested = true;
            items.Add(t);
            return this;
        }

        internal override bool TargetGone { get { return index < items.Count && items[index].TargetGone; } }

        internal override float Run(float dt)
        {
            while (index < items.Count)
            {
                dt = items[index].Advance(dt);
                if (dt < 0) return -1f;
                index++;
            }
            return dt;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new DG.Tweening.Sequence();
            TweenManager.Add(s);
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }

        // Stops the tween; with complete it first jumps to the end (and calls OnComplete).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.done) t.Advance(float.PositiveInfinity);
            t.done = true;
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> active = new List<Tween>();

        internal static void Add(Tween t)
        {
            active.Add(t);
            Engine.OnFrame -= Update;
            Engine.OnFrame += Update;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            Exception error = null;
            foreach (var t in active.ToArray())
            {
                try { if (t.playing && !t.done && !t.nested && !t.TargetGone) t.Advance(dt); }
                catch (Exception e) { if (error == null) error = e; } // the other tweens still run this frame
                if (t.done || t.nested || t.TargetGone) active.Remove(t);
            }
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }
    }
}
