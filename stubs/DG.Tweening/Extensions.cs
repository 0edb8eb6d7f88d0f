// Stand-in for the tween library: settings, control and shortcut extensions (own code written from the game's calls).
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : Math.Max(1, loops); return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0f, delay); return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        // The tween stops running on its own and plays as the sequence's next part.
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t == null || t.parent != null || t == s) return s;
            DOTween.active.Remove(t);
            t.parent = s;
            s.parts.Add(new Sequence.Part { tween = t, start = s.duration });
            s.duration += (float)t.Full;
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += Math.Max(0f, interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Jumps to the end value and calls OnComplete. Both are called on tweens that were never
        // made, too: like any extension method they do nothing on a null tween.
        public static void Complete(this Tween t) { if (t != null) t.DoComplete(); }

        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
    }

    public static class ShortcutExtensions
    {
        // Kill/complete the tweens whose target is this very component (a transform shortcut
        // targets the transform, an Image shortcut the Image).
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        /// <summary>
        /// withCallbacks is ignored here; in DOTween it applies to sequences only and decides
        /// whether their internal callbacks fire while they are completed.
        /// </summary>
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target); }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration, DOTween.LerpV3);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tw = new Tweener { target = t, duration = duration };
            Quaternion q0 = Quaternion.identity;
            Vector3 e0 = Vector3.zero, delta = Vector3.zero;
            tw.startup = () =>
            {
                q0 = t.rotation;
                e0 = t.eulerAngles;
                delta = endValue - e0;
                if (mode == RotateMode.Fast) delta = new Vector3(Wrap(delta.x), Wrap(delta.y), Wrap(delta.z));
            };
            tw.setter = x =>
            {
                if (mode == RotateMode.WorldAxisAdd) t.rotation = Quaternion.Euler(endValue * x) * q0;
                else if (mode == RotateMode.LocalAxisAdd) t.rotation = q0 * Quaternion.Euler(endValue * x);
                else if (x == 0f) t.rotation = q0;
                else t.eulerAngles = x == 1f && mode == RotateMode.Fast ? endValue : e0 + delta * x;
            };
            return DOTween.Add(tw);
        }

        private static float Wrap(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, () => t.localPosition.z, z =>
            {
                Vector3 p = t.localPosition;
                p.z = snapping ? MathF.Round(z) : z;
                t.localPosition = p;
            }, endValue, duration, DOTween.LerpF);
        }

        private static readonly System.Random random = new System.Random();

        private static float Jitter(float spread) { return 1f - spread * (float)random.NextDouble(); }

        // Swings the local rotation back and forth around where it started, ending there.
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[n + 1];
            float spread = Math.Clamp(randomness, 0f, 180f) / 180f;
            for (int i = 0; i < n; i++)
            {
                float fade = fadeOut ? 1f - (float)i / n : 1f;
                float sign = (i & 1) == 0 ? fade : -fade;
                offsets[i] = new Vector3(strength.x * sign * Jitter(spread), strength.y * sign * Jitter(spread), strength.z * sign * Jitter(spread));
            }
            offsets[n] = Vector3.zero;
            offsets[0] = Vector3.zero;
            var tw = new Tweener { target = t, duration = duration };
            Quaternion q0 = Quaternion.identity;
            Vector3 e0 = Vector3.zero;
            tw.startup = () => { q0 = t.localRotation; e0 = t.localEulerAngles; };
            tw.setter = x =>
            {
                x -= MathF.Floor(x);               // incremental loops add nothing to a shake
                if (x <= 0f || x >= 1f) { t.localRotation = q0; return; }
                float f = x * n;
                int i = Math.Min(n - 1, (int)f);
                t.localRotation = Quaternion.Euler(e0 + DOTween.LerpV3(offsets[i], offsets[i + 1], f - i));
            };
            return DOTween.Add(tw);
        }

        public static Tweener DOFieldOfView(this Camera c, float endValue, float duration)
        {
            return DOTween.Make(c, () => c.fieldOfView, v => c.fieldOfView = v, endValue, duration, DOTween.LerpF);
        }

        public static Tweener DOIntensity(this Light l, float endValue, float duration)
        {
            return DOTween.Make(l, () => l.intensity, v => l.intensity = v, endValue, duration, DOTween.LerpF);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            return DOTween.Make(image, () => image.color.a, a =>
            {
                Color c = image.color;
                c.a = a;
                image.color = c;
            }, endValue, duration, DOTween.LerpF);
        }

        public static Tweener DOColor(this Image image, Color endValue, float duration)
        {
            return DOTween.Make(image, () => image.color, c => image.color = c, endValue, duration, DOTween.LerpColor);
        }

        public static Tweener DOAnchorPos(this RectTransform rt, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(rt, () => rt.anchoredPosition, v => rt.anchoredPosition = Snap(v, snapping), endValue, duration, DOTween.LerpV2);
        }

        public static Tweener DOSizeDelta(this RectTransform rt, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(rt, () => rt.sizeDelta, v => rt.sizeDelta = Snap(v, snapping), endValue, duration, DOTween.LerpV2);
        }

        private static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
        }
    }

    public static class DOTweenModuleAudio
    {
        // The start value is the mixer's current value (0 when the parameter is not set).
        public static Tweener DOSetFloat(this AudioMixer mixer, string floatName, float endValue, float duration)
        {
            return DOTween.Make(mixer, () => mixer.GetFloat(floatName, out float v) ? v : 0f, v => mixer.SetFloat(floatName, v), endValue, duration, DOTween.LerpF);
        }
    }
}
