// Stand-in for the tween library: the static entry point and the frame driver (own code written from the game's calls).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        /// <summary>
        /// Does nothing in this stub, and tweens run without it; in DOTween, Init sets up the
        /// engine and its settings and returns an object for further setup, and DOTween does the
        /// same setup on its own with default settings when a tween is first created.
        /// </summary>
        public static void Init() { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, LerpF);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, LerpV2);
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            active.Add(s);
            return s;
        }

        // Kills every running tween whose target or id is targetOrId; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (var t in active.ToArray())
            {
                if (t.killed || !(ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                t.DoKill(complete);
                count++;
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            var all = active.ToArray();
            foreach (var t in all) t.DoKill(complete);
            return all.Length;
        }

        internal static int Complete(object target)
        {
            int count = 0;
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.complete || !ReferenceEquals(t.target, target)) continue;
                t.DoComplete();
                count++;
            }
            return count;
        }

        // Called once a frame by the player with the frame's game time.
        internal static void Tick(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.complete || !t.playing) continue;
                t.elapsed += dt;
                bool done = !t.Infinite && t.elapsed >= t.Full;
                try { t.Goto(done ? t.Full : t.elapsed); }
                catch (Exception e)
                {
                    Player.LogError(e, "tween");
                    t.DoKill(false);
                    continue;
                }
                if (done && !t.killed && !t.complete) t.Finish();
            }
        }

        // A tweener over one value: the start is read from the getter the first frame it runs.
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener { target = target, duration = Math.Max(0f, duration) };
            T start = default(T);
            tw.startup = () => start = getter();
            tw.setter = e => setter(e == 1f ? endValue : e == 0f ? start : lerp(start, endValue, e));
            active.Add(tw);
            return tw;
        }

        internal static Tweener Add(Tweener tw)
        {
            tw.duration = Math.Max(0f, tw.duration);
            active.Add(tw);
            return tw;
        }

        internal static float LerpF(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 LerpV2(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        internal static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
