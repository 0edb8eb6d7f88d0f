// Stand-in for the tween library: tweens, sequences, eases (own code written from the game's calls).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    // Linear, then families of three (In, Out, InOut); Eases.Evaluate relies on this order.
    public enum Ease
    {
        /// <summary>
        /// Linear is 0 here; in DOTween Unset comes before Linear and the enum also holds Elastic,
        /// Bounce and Flash eases, so the numeric values and any casts from int differ.
        /// </summary>
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InBack, OutBack, InOutBack
    }

    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease == Ease.Linear) return t;
            int k = (int)ease - 1, family = k / 3;
            switch (k % 3)
            {
                case 0: return In(family, t);
                case 1: return 1f - In(family, 1f - t);
                // InOutBack reuses InBack's overshoot of 1.70158 on both halves; DOTween's
                // InOutBack scales the overshoot by 1.525, so its curve swings further past its
                // start and end.
                default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        private static float In(int family, float x)
        {
            switch (family)
            {
                case 0: return 1f - MathF.Cos(x * MathF.PI / 2f);
                case 1: return x * x;
                case 2: return x * x * x;
                case 3: return x * x * x * x;
                case 4: return x * x * x * x * x;
                case 5: return x <= 0f ? 0f : MathF.Pow(2f, 10f * x - 10f);
                case 6: return 1f - MathF.Sqrt(MathF.Max(0f, 1f - x * x));
                default: return x * x * (2.70158f * x - 1.70158f);
            }
        }
    }

    public abstract class Tween
    {
        public object target;
        public object id;
        internal float duration, delay;
        internal int loops = 1;                 // -1 = infinite
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal double elapsed;                // game time run so far, delay included
        internal bool started, complete, killed, reachedEnd;
        internal bool playing = true;
        internal TweenCallback onComplete;
        internal Sequence parent;

        internal bool Infinite { get { return loops < 0; } }
        // Length including delay; a part of a sequence with infinite loops counts one loop.
        internal double Full { get { return delay + (double)duration * (loops < 0 ? 1 : loops); } }

        internal abstract void Startup();
        internal abstract void Apply(float eased, int loop);

        // Puts the tween in its state at local time pos (delay included).
        internal void Goto(double pos)
        {
            double p = pos - delay;
            if (p < 0) { if (started) Evaluate(0, 0f); return; }
            if (duration <= 0f) { GotoLoop(Infinite ? 0 : loops - 1, 1f); return; }
            if (!Infinite && p >= (double)duration * loops) { GotoLoop(loops - 1, 1f); return; }
            int loop = (int)Math.Floor(p / duration);
            GotoLoop(loop, (float)((p - (double)loop * duration) / duration));
        }

        internal void GotoLoop(int loop, float frac)
        {
            if (!started) { started = true; Startup(); }
            Evaluate(loop, frac);
        }

        private void Evaluate(int loop, float frac)
        {
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) frac = 1f - frac;
            float e = Eases.Evaluate(ease, frac);
            if (loopType == LoopType.Incremental) e += loop;
            Apply(e, loop);
        }

        // Marks the tween complete, takes it off the run list and calls OnComplete once.
        internal void Finish()
        {
            complete = true;
            playing = false;
            DOTween.active.Remove(this);
            Fire(onComplete);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { UnityEngine.Player.LogError(e, "tween"); }
        }

        internal void DoComplete()
        {
            if (killed || complete || parent != null) return;
            int loop = loops - 1;
            if (Infinite)
                loop = duration > 0f ? (int)Math.Max(0, Math.Floor((elapsed - delay) / duration)) : 0;
            try { GotoLoop(loop, 1f); }
            catch (Exception e) { UnityEngine.Player.LogError(e, "tween"); }
            Finish();
        }

        internal void DoKill(bool completeFirst)
        {
            if (killed) return;
            if (completeFirst) DoComplete();
            killed = true;
            playing = false;
            DOTween.active.Remove(this);
            if (this is Sequence s)
                foreach (var part in s.parts) part.tween.DoKill(false);
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> setter;

        internal override void Startup() { if (startup != null) startup(); }
        internal override void Apply(float eased, int loop) { setter(eased); }
    }

    public sealed class Sequence : Tween
    {
        internal struct Part { public Tween tween; public double start; }
        internal readonly List<Part> parts = new List<Part>();
        private int lastLoop;
        private double lastTime;

        internal Sequence() { ease = Ease.Linear; }

        internal override void Startup() { }

        internal override void Apply(float eased, int loop)
        {
            if (loopType == LoopType.Incremental) eased -= loop;
            double to = Math.Clamp((double)eased, 0.0, 1.0) * duration;
            if (loop != lastLoop)
            {
                if (loopType == LoopType.Yoyo)
                {
                    double boundary = (lastLoop & 1) == 0 ? duration : 0.0;
                    Move(lastTime, boundary);
                    Move(boundary, to);
                }
                else
                {
                    Move(lastTime, duration);
                    Move(duration, 0.0);        // rewind the parts before the next loop
                    Move(0.0, to);
                }
            }
            else Move(lastTime, to);
            lastLoop = loop;
            lastTime = to;
        }

        // Brings every part whose span lies between from and to to its state at time to,
        // in play order (reverse order when going back), so the last one touched wins.
        private void Move(double from, double to)
        {
            bool forward = to >= from;
            for (int n = 0; n < parts.Count; n++)
            {
                Part p = parts[forward ? n : parts.Count - 1 - n];
                Tween t = p.tween;
                double end = p.start + t.Full;
                if (t.killed || p.start > Math.Max(from, to) || end < Math.Min(from, to)) continue;
                double local = Math.Clamp(to - p.start, -1.0, t.Full);
                t.Goto(local);
                if (forward && local >= t.Full && !t.reachedEnd) { t.reachedEnd = true; Fire(t.onComplete); }
                else if (local < t.Full) t.reachedEnd = false;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins
{
    internal static class PluginsPlaceholder { }
}

namespace DG.Tweening.Plugins.Options
{
    internal static class OptionsPlaceholder { }
}
