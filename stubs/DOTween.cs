// Stand-in for DOTween (DG.Tweening): a small working tween engine with the members this project calls.
// A tween takes its start value when it starts (after its delay), moves with Time.deltaTime under its
// ease, lands on the end value and then calls onComplete; a killed tween never does. A component that
// DOTween makes on first use, kept across scenes, advances the tweens once a frame.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    /// <summary>
    /// Only these eases exist here, where DOTween has many. Unset falls to OutQuad, which is also
    /// DOTween's default.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool started, killed, paused;
        internal System.Action begin;
        internal System.Action<float> apply;

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete) { apply(1); onComplete?.Invoke(); }
        }

        internal void Step(float dt)
        {
            if (paused) return;
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started) { started = true; begin(); }
            float progress = duration > 0 ? (elapsed - delay) / duration : float.MaxValue;
            bool done = loops >= 0 && progress >= loops;
            int loop = done ? loops - 1 : (int)progress;
            float t = done ? 1 : progress - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply(t >= 1 || t <= 0 ? t : Evaluate(t));
            if (done) { killed = true; onComplete?.Invoke(); }
        }

        float Evaluate(float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                default: return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(getter, setter, endValue, duration, null, (a, b, t) => a + (b - a) * t);

        internal static Tweener Add<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target, System.Func<T, T, float, T> lerp)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            T start = default;
            var tween = new Tweener { duration = duration, target = target };
            tween.begin = () => start = getter();
            tween.apply = t => setter(t >= 1 ? endValue : t <= 0 ? start : lerp(start, endValue, t));
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float dt)
        {
            foreach (var tween in tweens.ToList())
            {
                if (tween.target is Object o && o == null) tween.killed = true;
                if (!tween.killed) tween.Step(dt);
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Kill(object target)
        {
            foreach (var tween in tweens.Where(t => t.target == target)) tween.killed = true;
        }

        internal static void Clear() => tweens.Clear();
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Step(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.Add(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, target, Lerp);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.Add(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, target, Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.Add(() => target.localPosition.x, x => target.localPosition.x = x, endValue, duration, target, Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(() => target.localScale, s => target.localScale = s, endValue, duration, target, Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.Add(() => target.localScale.y, y => target.localScale.y = y, endValue, duration, target, Lerp);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.Add(() => target.color.a, a => target.color.a = a, endValue, duration, target, Lerp);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            DOTween.Add(() => target.color, c => target.color = c, endValue, duration, target, Color.Lerp);

        public static void DOKill(this Component target) => DOTween.Kill(target);
    }

    /// <summary>A tween set up in the inspector: scale of its transform or colour of its sprite, with
    /// duration, ease and loops. CreateTween makes it paused; DOPlay plays it.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// Just two types, where DOTween's component also offers moves, fades and more.
        /// </summary>
        public enum AnimationType { Scale, Color }
        public AnimationType animationType;
        public float duration = 1;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public Vector3 endValueV3 = Vector3.one;
        public Color endValueColor = Color.white;
        Tween tween;

        public void CreateTween()
        {
            DOKill();
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            tween = animationType == AnimationType.Scale
                ? transform.DOScale(endValueV3, duration)
                : DOTween.Add(() => sprite.color, c => sprite.color = c, endValueColor, duration, sprite, Color.Lerp);
            tween.ease = easeType;
            tween.loops = loops;
            tween.loopType = loopType;
            tween.paused = true;
        }

        public void DOPlay() { if (tween != null) tween.paused = false; }

        public void DOKill() { tween?.Kill(); tween = null; }
    }
}
