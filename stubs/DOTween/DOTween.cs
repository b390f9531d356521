// Stand-in for DOTween (DG.Tweening): transform tweens advanced on each engine frame by Time.deltaTime.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween also has LoopType.Incremental, which is missing here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Only three of DOTween's eases exist here.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Component target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action<float> apply;
        internal bool killed;
    }

    public abstract class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> live = new List<Tween>();
        static bool hooked;

        /// <summary>
        /// This matches only by target, because these tweens carry no id, and it has no complete
        /// argument. DOTween's Kill also matches ids and can complete the tweens first.
        /// </summary>
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in live)
                if (!t.killed && ReferenceEquals(t.target, targetOrId)) { t.killed = true; n++; }
            live.RemoveAll(t => t.killed);
            return n;
        }

        internal static TweenerCore<T1, T2, TO> Add<T1, T2, TO>(Component target, float duration, Action<float> apply)
            where TO : struct
        {
            if (!hooked) { EngineHost.OnFrame += Tick; hooked = true; }
            var t = new TweenerCore<T1, T2, TO> { target = target, duration = duration, apply = apply };
            if (duration <= 0) apply(1);
            live.Add(t);
            return t;
        }

        static void Tick()
        {
            foreach (Tween t in live.ToArray())
            {
                if (t.killed) continue;
                if (t.target == null) { t.killed = true; continue; }
                t.elapsed += Time.deltaTime;
                int cycle = t.duration <= 0 ? t.loops : (int)(t.elapsed / t.duration);
                bool done = t.loops >= 0 && cycle >= t.loops;
                float p = done ? 1 : t.elapsed % t.duration / t.duration;
                if (done) cycle = t.loops - 1;
                if (t.loopType == LoopType.Yoyo && cycle % 2 == 1) p = 1 - p;
                t.apply(t.ease == Ease.InQuad ? p * p : t.ease == Ease.OutQuad ? p * (2 - p) : p);
                if (!done) continue;
                t.killed = true;
                try { t.onComplete?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            live.RemoveAll(t => t.killed);
        }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) => a + (b - a) * p;
        static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return DOTween.Add<Vector3, Vector3, VectorOptions>(target, duration, p => target.localScale = L(from, endValue, p));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localPosition;
            return DOTween.Add<Vector3, Vector3, VectorOptions>(target, duration, p => target.localPosition = L(from, endValue, p));
        }

        // Turns each axis the short way round, ending exactly on endValue.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localEulerAngles;
            Vector3 by = new Vector3(Turn(from.x, endValue.x), Turn(from.y, endValue.y), Turn(from.z, endValue.z));
            return DOTween.Add<Quaternion, Vector3, QuaternionOptions>(target, duration,
                p => target.localEulerAngles = p >= 1 ? endValue : L(from, new Vector3(from.x + by.x, from.y + by.y, from.z + by.z), p));
        }

        static float Turn(float a, float b) => ((b - a) % 360 + 540) % 360 - 180;

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = target.anchoredPosition.x;
            return DOTween.Add<Vector2, Vector2, VectorOptions>(target, duration,
                p => target.anchoredPosition = new Vector2(L(from, endValue, p), target.anchoredPosition.y));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }

    public struct QuaternionOptions { }
}
