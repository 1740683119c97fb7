// Stands in for DOTween (DG.Tweening, Demigiant): the tweens the game calls, run on the engine clock by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal Func<Action<float>> start;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool killed;

        // One step of the engine clock; true when the tween is over.
        internal bool Step(float dt)
        {
            if (killed || (target is UnityEngine.Object o && o == null)) return true;
            if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
            if (apply == null) apply = start();
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            apply(t < 1 ? -t * (t - 2) : 1);
            if (t < 1) return false;
            killed = true;
            onComplete?.Invoke();
            return true;
        }

        internal void Complete() { if (killed) return; delay = 0; Step(duration + 1); }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Run(target, duration, () => { float a = target.alpha; return t => target.alpha = Mathf.Lerp(a, endValue, t); });

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            Run(target, duration, () => { float a = target.GetFloat(property); return t => target.SetFloat(property, Mathf.Lerp(a, endValue, t)); });

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            Run(target, duration, () => { Color a = target.GetColor(property); return t => target.SetColor(property, Color.Lerp(a, endValue, t)); });

        /// <summary>
        /// Euler angles are lerped component by component, so a turn from 350 to 10 degrees sweeps
        /// 340 degrees backward; DOTween's default Fast rotate mode takes the shortest way, 20
        /// degrees.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Run(target, duration, () => { Vector3 a = target.localEulerAngles; return t => target.localEulerAngles = t < 1 ? Vector3.Lerp(a, endValue, t) : endValue; });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Run(target, duration, () => { Vector3 a = target.localScale; return t => target.localScale = t < 1 ? Vector3.Lerp(a, endValue, t) : endValue; });

        public static int DOKill(this Material target, bool complete = false) => TweenRunner.Kill(target, complete);
        public static int DOKill(this Component target, bool complete = false) => TweenRunner.Kill(target, complete);

        static Tweener Run(object target, float duration, Func<Action<float>> start)
        {
            var tw = new Tweener { target = target, duration = duration, start = start };
            TweenRunner.Add(tw);
            return tw;
        }
    }

    // Hidden object whose Update moves every running tween one frame.
    public class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            runner.tweens.Add(t);
        }

        internal static int Kill(object target, bool complete)
        {
            if (runner == null) return 0;
            var hit = runner.tweens.FindAll(t => ReferenceEquals(t.target, target) && !t.killed);
            foreach (var t in hit) { if (complete) t.Complete(); t.killed = true; }
            return hit.Count;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.Step(Time.deltaTime)) tweens.Remove(t);
        }
    }
}
