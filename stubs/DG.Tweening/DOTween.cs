// Stand-in for the DOTween tween library (DG.Tweening): each tween waits its delay, captures its
// start value and fires OnStart, moves to its end value over its duration with its ease, sets the
// end value and fires OnComplete. The engine's frame loop runs them through DOTween.Step.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, InOutQuart, OutExpo, OutElastic, INTERNAL_Custom }
    public enum LoopType { Restart }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool autoKill = true, unscaled, started, completed, killed;
        internal TweenCallback onStart, onComplete;
        /// Called when the tween starts: captures the start value and returns the setter that
        /// takes the eased position (0 = start value, 1 = end value).
        internal Func<Action<float>> setup;
        Action<float> _apply;

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true;
            DOTween.tweens.Remove(this);
        }

        /// Sets the end value and fires OnComplete (starting the tween first if it is still waiting).
        public void Complete()
        {
            if (killed || completed || !Begin()) return;
            _apply(1f);
            completed = true;
            onComplete?.Invoke();
            if (autoKill) Kill();
        }

        bool Begin()
        {
            if (!started)
            {
                started = true;
                _apply = setup();
                onStart?.Invoke();
            }
            return !killed;
        }

        internal void Update(float dt)
        {
            if (completed) return;
            if (target is UnityEngine.Object o && o == null) { Kill(); return; }
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            if (!Begin()) return;
            elapsed += dt;
            while (elapsed >= duration)
            {
                if (loops >= 0 && ++loopsDone >= loops) { Complete(); return; }
                if (duration <= 0f) { _apply(1f); return; }
                elapsed -= duration;
            }
            _apply(Eased(elapsed / duration));
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuart: return t < .5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(t - 1f, 4);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - .075f) * 2 * Math.PI / .3f)) + 1f;
                case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(t) : t;
                default: return 1f - (1f - t) * (1f - t); // OutQuad, the library's default ease
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        internal static Tweener To(object target, float duration, Func<Action<float>> setup)
        {
            var t = new Tweener { target = target, duration = duration, setup = setup };
            tweens.Add(t);
            return t;
        }

        /// Advances every running tween; independent-update tweens take the unscaled delta. An
        /// exception in a callback is logged and the tween is killed, as the library does.
        internal static void Step(float scaledDelta, float unscaledDelta)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                try { t.Update(t.unscaled ? unscaledDelta : scaledDelta); }
                catch (Exception e) { Debug.LogError(e); t.Kill(); }
            }
        }

        /// Kills every tween.
        internal static void Clear()
        {
            foreach (var t in tweens) t.killed = true;
            tweens.Clear();
        }

        /// Kills (complete = false) or completes (Complete) the tweens whose target is exactly `target`.
        internal static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (!t.killed && ReferenceEquals(t.target, target)) { action(t); n++; }
            return n;
        }
    }

    public class TweenParams
    {
        internal int loops = 1;
        internal bool autoKill = true;
        internal Ease ease = Ease.Unset;
        internal AnimationCurve curve;
        internal float delay;

        /// Every loop restarts from the start value (Restart is the only loop type here).
        public TweenParams SetLoops(int loops, LoopType? loopType = null) { this.loops = loops; return this; }
        public TweenParams SetAutoKill(bool autoKillOnCompletion = true) { autoKill = autoKillOnCompletion; return this; }
        public TweenParams SetEase(Ease ease) { this.ease = ease; return this; }
        public TweenParams SetEase(AnimationCurve animCurve) { ease = Ease.INTERNAL_Custom; curve = animCurve; return this; }
        public TweenParams SetDelay(float delay) { this.delay = delay; return this; }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetAs<T>(this T t, TweenParams p) where T : Tween
        {
            t.loops = p.loops; t.autoKill = p.autoKill;
            if (p.ease != Ease.Unset) { t.ease = p.ease; t.curve = p.curve; }
            t.delay = p.delay;
            return t;
        }
    }
}
