// Stands in for DOTween (DG.Tweening): tweens, sequences, eases and the shortcuts the game calls, run by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>
    /// Only a few eases. DOTween's own Ease enum has many more (sine, quart, elastic, bounce and
    /// others) and orders them differently.
    /// </summary>
    public enum Ease { Linear, OutQuad, InBack, OutBack, InCubic, OutCubic, InOutCubic, InExpo, OutExpo }

    public abstract class Tween
    {
        internal object Target;
        internal float Duration, Elapsed;
        internal int Loops = 1;
        internal Ease EaseType = Ease.OutQuad;
        internal AnimationCurve Curve;
        internal bool Unscaled, Active = true, Done, Nested;
        internal TweenCallback Completed;

        internal float FullDuration => Duration * Loops;

        /// Moves the tween to the given time; true when it has ended (OnComplete called) or its target is gone.
        internal bool Goto(float time)
        {
            if (Done) return true;
            if (Target is UnityEngine.Object o && o == null) return Done = true;
            Elapsed = Math.Min(time, FullDuration);
            Apply(Elapsed);
            if (Elapsed < FullDuration) return false;
            Done = true;
            Completed?.Invoke();
            return true;
        }

        internal abstract void Apply(float t);

        internal void DoKill(bool complete)
        {
            if (complete && Active && !Done) Goto(FullDuration);
            Active = false;
        }

        internal float Eased(float p)
        {
            if (Curve != null) return Curve.Evaluate(p);
            const float s = 1.70158f;
            switch (EaseType)
            {
                case Ease.Linear: return p;
                case Ease.InBack: return p * p * ((s + 1) * p - s);
                case Ease.OutBack: p -= 1; return p * p * ((s + 1) * p + s) + 1;
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: p -= 1; return p * p * p + 1;
                case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : 1 + 4 * (p - 1) * (p - 1) * (p - 1);
                case Ease.InExpo: return p <= 0 ? 0 : (float)Math.Pow(2, 10 * (p - 1));
                case Ease.OutExpo: return p >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * p);
                default: return -p * (p - 2);
            }
        }
    }

    /// A tween of one value: the setup runs when it starts (reading the start value) and gives the per-frame setter.
    public class Tweener : Tween
    {
        readonly Func<Action<float>> _setup;
        Action<float> _set;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            Target = target;
            Duration = duration;
            _setup = setup;
            DOTween.Add(this);
        }

        internal override void Apply(float t)
        {
            _set ??= _setup();
            var loop = Duration <= 0 ? 0 : (int)(t / Duration);
            var p = Duration <= 0 || loop >= Loops ? 1 : (t - loop * Duration) / Duration;
            _set(Eased(p));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback call)> _items = new List<(float, Tween, TweenCallback)>();

        internal Sequence() { EaseType = Ease.Linear; DOTween.Add(this); }

        public Sequence Append(Tween t)
        {
            t.Nested = true;
            _items.Add((Duration, t, null));
            Duration += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval) { Duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { _items.Add((Duration, null, callback)); return this; }

        /// <summary>
        /// Unlike DOTween, a sequence here ignores its own ease and loops. Items run on raw elapsed
        /// time and each fires only once, so SetEase or SetLoops on a Sequence only lengthens its
        /// duration.
        /// </summary>
        internal override void Apply(float t)
        {
            var fired = _fired ??= new bool[_items.Count];
            for (var i = 0; i < _items.Count && i < fired.Length; i++)
            {
                var (at, tween, call) = _items[i];
                if (t < at || fired[i]) continue;
                if (call != null) { fired[i] = true; call(); }
                else fired[i] = tween.Goto(t - at);
            }
        }

        bool[] _fired;
    }

    public static class DOTween
    {
        static readonly List<Tween> Tweens = new List<Tween>();
        static DOTweenComponent _runner;

        internal static void Update()
        {
            foreach (var t in Tweens.ToArray())
                if (!t.Active || t.Nested || t.Goto(t.Elapsed + (t.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime)))
                {
                    t.Active = false;
                    Tweens.Remove(t);
                }
        }

        internal static void Add(Tween t)
        {
            if (_runner == null)
            {
                Tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenComponent>();
            }
            Tweens.Add(t);
        }

        internal static int Kill(object target, bool complete)
        {
            var n = 0;
            foreach (var t in Tweens.ToArray())
                if (t.Active && !t.Nested && ReferenceEquals(t.Target, target)) { t.DoKill(complete); n++; }
            return n;
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tweener(null, duration, () => { var s = getter(); return p => setter(s + (endValue - s) * p); });
    }

    /// DOTween's hidden component: its Update advances every running tween; made again after the engine's reset.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update();
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tweener(null, delay, () => p => { }) { Completed = callback, Unscaled = ignoreTimeScale };
    }

    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.EaseType = ease; t.Curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.Curve = curve; return t; }
        /// <summary>
        /// In DOTween -1 loops forever. Here it makes the full duration negative, so the tween
        /// jumps to its end value and completes on its first update. Only plain restart looping
        /// exists, with no loop-type argument.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.Loops = loops; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.Target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.Completed = action; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static bool IsActive(this Tween t) => t != null && t.Active && !t.Done;
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random Random = new System.Random();

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Tweener Vector(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration) =>
            new Tweener(t, duration, () => { var s = get(); return p => set(s + (end - s) * p); });

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) => Vector(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) => Vector(t, () => t.localPosition, v => t.localPosition = v, end, duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => Vector(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { var s = t.localPosition.y; return p => { var v = t.localPosition; v.y = s + (end - s) * p; t.localPosition = v; }; });

        public static Tweener DOLocalMoveZ(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { var s = t.localPosition.z; return p => { var v = t.localPosition; v.z = s + (end - s) * p; t.localPosition = v; }; });

        /// Shakes the local position through vibrato-per-second random points of fading strength, back to the start at the end.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10) =>
            new Tweener(t, duration, () =>
            {
                var s = t.localPosition;
                var n = Math.Max(2, (int)(vibrato * duration));
                var pts = new Vector3[n + 1];
                for (var i = 1; i < n; i++)
                {
                    var a = Random.NextDouble() * Math.PI * 2;
                    var b = Math.Acos(2 * Random.NextDouble() - 1);
                    pts[i] = new Vector3((float)(Math.Sin(b) * Math.Cos(a)), (float)(Math.Sin(b) * Math.Sin(a)), (float)Math.Cos(b)) * (strength * (1 - i / (float)n));
                }
                return p =>
                {
                    var f = p * n;
                    var i = Math.Min((int)f, n - 1);
                    t.localPosition = s + pts[i] + (pts[i + 1] - pts[i]) * (f - i);
                };
            }).SetEase(Ease.Linear);

        public static Tweener DOColor(this Text target, Color end, float duration) =>
            new Tweener(target, duration, () =>
            {
                var s = target.color;
                return p => target.color = new Color(s.r + (end.r - s.r) * p, s.g + (end.g - s.g) * p, s.b + (end.b - s.b) * p, s.a + (end.a - s.a) * p);
            });
    }
}
