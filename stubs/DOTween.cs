// Replaces the DOTween tween library (DG.Tweening) with a small working one: each tween is
// advanced once a frame by a hidden engine object, by scaled time or, for tweens made while
// DOTween.defaultTimeScaleIndependent is true, by unscaled time. A delay passes first, the start
// value is read when the tween starts, progress is eased, the end value is set, then onComplete
// runs. Only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, OutQuint, InOutQuint, InExpo, OutExpo, OutElastic }

    public class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration, delay, elapsed, waited;
        internal bool unscaled, started, killed;
        internal Ease ease = Ease.OutQuad;
        internal Action begin;
        internal Action<float> apply;

        /// <summary>Stops the tween; with complete, jumps to its end and runs onComplete first.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Finish();
            killed = true;
        }

        internal void Update()
        {
            if (killed) return;
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay) return;
                dt = waited - delay;
            }
            if (!started) { started = true; begin(); }
            elapsed += dt;
            if (elapsed >= duration) Finish();
            else apply(Evaluate(ease, elapsed / duration));
        }

        void Finish()
        {
            if (killed) return;
            if (!started) { started = true; begin(); }
            killed = true;
            apply(1);
            onComplete?.Invoke();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * (float)Math.Pow(t, 5) : 1 - (float)Math.Pow(-2 * t + 2, 5) / 2;
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.OutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default: return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween { }

    /// <summary>The hidden engine object that advances every tween once a frame.</summary>
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static IEnumerable<Tween> Active => instance ? instance.tweens.Where(t => !t.killed) : Enumerable.Empty<Tween>();

        internal static void Add(Tween tween)
        {
            if (!instance) instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            instance.tweens.Add(tween);
        }

        void Update()
        {
            foreach (var tween in tweens.ToList()) tween.Update();
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;

        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tween = new Tweener { target = target, duration = duration, unscaled = defaultTimeScaleIndependent };
            tween.begin = () => start = getter();
            tween.apply = t => setter(lerp(start, end, t));
            TweenRunner.Add(tween);
            return tween;
        }

        internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float end, float duration) =>
            Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

        internal static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) =>
            Make(target, getter, setter, end, duration, Vector3.LerpUnclamped);

        internal static Tweener Colour(object target, Func<Color> getter, Action<Color> setter, Color end, float duration) =>
            Make(target, getter, setter, end, duration, Color.LerpUnclamped);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Float(null, () => getter(), v => setter(v), endValue, duration);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Colour(null, () => getter(), v => setter(v), endValue, duration);

        internal static void Kill(object target, bool complete)
        {
            foreach (var tween in TweenRunner.Active.Where(t => t.target == target).ToList()) tween.Kill(complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.ease = ease; return tween; }
        public static T SetDelay<T>(this T tween, float delay) where T : Tween { tween.delay = delay; return tween; }
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween { tween.onComplete = action; return tween; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration);

        /// <summary>Random offsets that die down (with fadeOut); ends where it began.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform t = target.transform;
            Vector3 origin = Vector3.zero;
            // vibrato and randomness are ignored here, and the camera jumps to a fresh random x/y
            // offset every frame; in DOTween, vibrato sets how much the shake vibrates and
            // randomness sets how much its direction varies.
            var tween = DOTween.Float(target, () => { origin = t.position; return 0; }, p =>
            {
                float amount = p >= 1 ? 0 : strength * (fadeOut ? 1 - p : 1);
                t.position = origin + new Vector3(UnityEngine.Random.Range(-amount, amount), UnityEngine.Random.Range(-amount, amount));
            }, 1, duration);
            return tween.SetEase(Ease.Linear);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            DOTween.Float(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            DOTween.Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.Colour(target, () => target.color, c => target.color = c, endValue, duration);

        /// <summary>
        /// Returns nothing here, whereas DOTween's DOKill returns the number of tweens it killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static void DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
    }
}
