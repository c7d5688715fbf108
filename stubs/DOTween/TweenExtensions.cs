// Stand-in for DOTween's tween settings and controls (DG.Tweening): SetEase, SetDelay, SetLoops, SetUpdate, OnComplete, Kill, Complete, Append, Join.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // overshoot: how far the Back eases go past their ends.
        public static T SetEase<T>(this T t, Ease ease, float overshoot = 1.70158f) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = Math.Max(delay, 0f);
            return t;
        }

        // loops: how many times it plays, restarting each time; -1 for ever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            return t;
        }

        // isIndependentUpdate: advanced by unscaled time, so Time.timeScale does not slow it.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Plays t after everything already in the sequence.
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, false);
            return s;
        }

        // Plays t together with the last tween put in the sequence.
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, true);
            return s;
        }
    }

    // Called on a null tween (never created) they do nothing, like DOTween's.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t == null || t.killed)
            {
                return;
            }
            t.killed = true;
            DOTween.Remove(t);
        }

        // Jumps to the end and runs OnComplete (tweens with infinite loops have no end).
        public static void Complete(this Tween t)
        {
            if (t == null || t.killed || t.finished || t.loops < 0)
            {
                return;
            }
            t.Goto(t.FullDuration);
        }
    }
}
