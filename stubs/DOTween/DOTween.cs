// Stand-in for DOTween (DG.Tweening): tweens that change their targets as the frame loop advances.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        OutSine, InOutSine,
        InBack, OutBack, InOutBack,
        OutExpo, InOutExpo
    }

    public enum RotateMode
    {
        Fast,           // shortest way to the end rotation
        LocalAxisAdd    // adds the end value, as euler angles, around the target's local axes
    }

    // Creates tweens and advances every playing one once per frame, at the end of the frame.
    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return Play(new Core.TweenerCore<float>(null, duration, getter, setter, (start, e) => Mathf.LerpUnclamped(start, endValue, e)));
        }

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            playing.Add(tween);
            Host.FrameEnded -= Update;
            Host.FrameEnded += Update;
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            playing.Remove(tween);
        }

        // The playing tweens whose target is the given object (in creation order).
        internal static List<Tween> TweensOf(object target)
        {
            return playing.FindAll(t => !t.killed && t.target != null && ReferenceEquals(t.target, target));
        }

        private static void Update()
        {
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (Tween tween in playing.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    tween.killed = true;
                    continue;
                }
                try
                {
                    tween.Advance(tween.isIndependentUpdate ? unscaled : scaled);
                }
                catch (Exception e)
                {
                    tween.killed = true;
                    Debug.LogError(e.ToString());
                }
            }
            playing.RemoveAll(t => t.killed);
        }
    }

    // A tween: waits its delay, then plays its loops (each one restarts from the beginning), then completes.
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;                 // -1: infinite
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;    // for the Back eases
        internal bool isIndependentUpdate;      // advanced by unscaled time
        internal TweenCallback onComplete;

        internal Sequence parent;               // the sequence that plays it, if any
        internal float sequencePosition;        // where it starts in that sequence
        internal bool killed;
        internal bool started;
        internal bool finished;
        private float elapsed;                  // time since it was created, delay included
        private int loop;

        // Length of one loop.
        internal abstract float Duration { get; }

        internal float FullDuration => delay + Duration * Math.Max(loops, 1);

        internal bool TargetDestroyed => target is UnityEngine.Object obj && obj == null;

        // Reads the start values from the target, the first time the tween plays.
        internal abstract void Startup();

        // Sets the target as it is at the given time of the current loop.
        internal abstract void Apply(float time);

        // Puts the target back as it was when the tween started.
        internal abstract void Rewind();

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed);
        }

        // Plays the tween up to the given time (its delay included).
        internal void Goto(float time)
        {
            if (finished || time < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float duration = Duration;
            float t = time - delay;
            bool end = duration <= 0f || (loops >= 0 && t >= duration * Math.Max(loops, 1));
            int newLoop = end ? Math.Max(loops, 1) - 1 : (int)(t / duration);
            if (newLoop != loop)
            {
                Apply(duration);
                Rewind();
                loop = newLoop;
            }
            Apply(end ? duration : t - newLoop * duration);
            if (end)
            {
                finished = true;
                if (parent == null)
                {
                    killed = true;
                }
                onComplete?.Invoke();
            }
        }

        // Back to the start of its first loop, to play again (a part of a looping sequence).
        internal void Restart()
        {
            loop = 0;
            finished = false;
            Rewind();
        }

        internal static float EaseAt(Ease ease, float t, float s)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * (t * t * ((s + 1f) * t - s));
                    }
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.OutExpo: return 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 0.5f * (2f - Mathf.Pow(2f, -20f * t + 10f));
                default: return t;
            }
        }
    }

    // A tween that changes one value of its target from where it was when it started.
    public abstract class Tweener : Tween
    {
        private readonly float duration;

        protected Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = Math.Max(duration, 0f);
        }

        internal override float Duration => duration;

        // Sets the value for the eased progress e (0 at the start, 1 at the end, may overshoot).
        internal abstract void Evaluate(float e);

        internal override void Apply(float time)
        {
            Evaluate(EaseAt(ease, duration > 0f ? time / duration : 1f, overshoot));
        }

        internal override void Rewind()
        {
            if (started)
            {
                Evaluate(0f);
            }
        }
    }

    // Tweens played one after the other (Append) or together (Join), as one tween.
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> parts = new List<Tween>();
        private float duration;
        private float lastPosition;

        internal Sequence()
        {
        }

        internal override float Duration => duration;

        // join: starts with the last tween put in; otherwise after everything already in.
        internal void Add(Tween tween, bool join)
        {
            float position = join ? lastPosition : duration;
            DOTween.Remove(tween);
            tween.parent = this;
            tween.sequencePosition = position;
            parts.Add(tween);
            lastPosition = position;
            duration = Math.Max(duration, position + tween.FullDuration);
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float time)
        {
            foreach (Tween part in parts)
            {
                if (part.killed || part.TargetDestroyed)
                {
                    continue;
                }
                part.Goto(time - part.sequencePosition);
            }
        }

        // Back to the start of a loop: the parts are put back in reverse order, so the earliest start values win.
        internal override void Rewind()
        {
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                if (!parts[i].TargetDestroyed)
                {
                    parts[i].Restart();
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    // A tweener of a value of type T: reads the start with the getter, writes value(start, e) with the setter.
    public sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, float, T> value;
        private T start;

        internal TweenerCore(object target, float duration, DOGetter<T> getter, DOSetter<T> setter, Func<T, float, T> value) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.value = value;
        }

        internal override void Startup()
        {
            start = getter();
        }

        internal override void Evaluate(float e)
        {
            setter(value(start, e));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // Punch: a vibration around the start value that fades to nothing; elasticity scales the swings back past the start.
    public struct PunchOptions
    {
        public Vector3 punch;
        public int vibrato;
        public float elasticity;

        public Vector3 Offset(float e)
        {
            float wave = Mathf.Sin(Mathf.PI * Math.Max(vibrato, 1) * e) * (1f - e);
            if (wave < 0f)
            {
                wave *= Mathf.Clamp01(elasticity);
            }
            return punch * wave;
        }
    }

    // Shake: swings of the given strength (per axis), vibrato per second, each one's direction randomised
    // by up to randomness degrees' worth, optionally fading out; back at the start at the end.
    public struct ShakeOptions
    {
        public Vector3 strength;
        public bool fadeOut;
        public Vector3[] swings;

        public ShakeOptions(Vector3 strength, float duration, int vibrato, float randomness, bool fadeOut)
        {
            this.strength = strength;
            this.fadeOut = fadeOut;
            swings = new Vector3[Math.Max(2, Mathf.RoundToInt(vibrato * duration))];
            float mix = Mathf.Clamp01(randomness / 180f);
            for (int i = 0; i < swings.Length; i++)
            {
                swings[i] = new Vector3(
                    Mathf.LerpUnclamped(1f, UnityEngine.Random.Range(-1f, 1f), mix),
                    Mathf.LerpUnclamped(1f, UnityEngine.Random.Range(-1f, 1f), mix),
                    Mathf.LerpUnclamped(1f, UnityEngine.Random.Range(-1f, 1f), mix));
            }
        }

        public Vector3 Offset(float e)
        {
            float x = Mathf.Clamp01(e) * swings.Length;
            Vector3 swing = swings[Math.Min((int)x, swings.Length - 1)];
            float wave = Mathf.Sin(Mathf.PI * x) * (fadeOut ? 1f - e : 1f);
            return Vector3.Scale(strength, swing) * wave;
        }
    }
}
