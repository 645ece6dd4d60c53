// Stand-in for the tweening library: tweens and sequences that run with the engine's game time
// (delay, ease, From, OnUpdate, OnComplete, ids and targets, Kill, IsTweening, WaitForCompletion)
// and the shortcut extensions that the game's scripts call. Written from those callers; the
// library is not served by this machine's package registry.
using System;
using System.Collections.Generic;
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
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCubic,
        InBack,
        OutBack,
        OutBounce
    }

    public enum PathType
    {
        CatmullRom
    }

    public enum PathMode
    {
        TopDown2D
    }

    public enum RotateMode
    {
        Fast
    }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool complete;
        internal bool killed;
        internal bool nested;
        float _delayed;
        float _position;
        bool _started;

        /// <summary>
        /// A tween that has completed still counts as active in this stub, since only killing
        /// clears it; in DOTween a finished tween is killed by default and IsActive then returns
        /// false.
        /// </summary>
        public bool IsActive() { return !killed; }

        internal bool Matches(object targetOrId)
        {
            return Equals(id, targetOrId) || Equals(target, targetOrId);
        }

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        /// <summary>Reads the start values; a tween reads them when it starts, after its delay.</summary>
        internal abstract void Begin();

        internal abstract void Apply(float eased);

        /// <summary>Moves the tween on by dt seconds; true once it has finished.</summary>
        internal bool Advance(float dt)
        {
            if (killed || complete) return true;
            if (TargetGone)
            {
                killed = true;
                return true;
            }
            if (_delayed < delay)
            {
                _delayed += dt;
                if (_delayed < delay) return false;
                dt = _delayed - delay;
            }
            if (!_started)
            {
                _started = true;
                Begin();
            }
            _position += dt;
            float k = duration <= 0 ? 1f : Math.Min(1f, _position / duration);
            Apply(Easing.Evaluate(ease, k));
            Callback(onUpdate);
            if (k < 1f) return false;
            complete = true;
            Callback(onComplete);
            return true;
        }

        /// <summary>Puts a tween inside a sequence at a time from its own start, delay included.</summary>
        internal void GoTo(float local)
        {
            if (killed || complete || local < delay) return;
            if (!_started)
            {
                _started = true;
                Begin();
            }
            _position = local - delay;
            Apply(Easing.Evaluate(ease, duration <= 0 ? 1f : Math.Min(1f, _position / duration)));
            Callback(onUpdate);
        }

        internal void Finish()
        {
            if (killed || complete) return;
            if (!_started)
            {
                _started = true;
                Begin();
            }
            _position = duration;
            Apply(1f);
            complete = true;
            Callback(onComplete);
        }

        internal float FullDuration { get { return delay + duration; } }

        /// <summary>Safe mode: an error inside a callback is logged as a warning and the tween goes on.</summary>
        internal static void Callback(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e.Message);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal Action from;

        internal override void Begin() { Safely(begin); }

        internal override void Apply(float eased) { Safely(() => apply?.Invoke(eased)); }

        /// <summary>Safe mode: a getter or setter that fails, as on a destroyed object, kills the tween.</summary>
        void Safely(Action action)
        {
            if (killed) return;
            try
            {
                action?.Invoke();
            }
            catch (NullReferenceException)
            {
                killed = true;
                Debug.LogWarning("DOTween: a tween's target is gone, so the tween was killed");
            }
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(Tween t)
        {
            t.nested = true;
            _items.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.FullDuration;
        }

        internal override void Begin() { }

        internal override void Apply(float eased)
        {
            float at = eased * duration;
            foreach (var item in _items)
            {
                Tween t = item.Value;
                if (t.complete || t.killed || at < item.Key) continue;
                float local = at - item.Key;
                if (local >= t.FullDuration) t.Finish();
                else t.GoTo(local);
            }
        }
    }

    static class Easing
    {
        internal static float Evaluate(Ease ease, float k)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return k;
                case Ease.InQuad: return k * k;
                case Ease.OutQuad: return k * (2 - k);
                case Ease.InCubic: return k * k * k;
                case Ease.InBack: return k * k * ((s + 1) * k - s);
                case Ease.OutBack: { float f = k - 1; return f * f * ((s + 1) * f + s) + 1; }
                case Ease.OutBounce: return Bounce(k);
                default: return k;
            }
        }

        static float Bounce(float k)
        {
            if (k < 1 / 2.75f) return 7.5625f * k * k;
            if (k < 2 / 2.75f) { k -= 1.5f / 2.75f; return 7.5625f * k * k + 0.75f; }
            if (k < 2.5f / 2.75f) { k -= 2.25f / 2.75f; return 7.5625f * k * k + 0.9375f; }
            k -= 2.625f / 2.75f;
            return 7.5625f * k * k + 0.984375f;
        }
    }

    sealed class TweenWait : YieldInstruction
    {
        readonly Tween _tween;

        internal TweenWait(Tween tween) { _tween = tween; }

        internal override bool KeepWaiting { get { return !_tween.complete && !_tween.killed; } }
    }

    public static class DOTween
    {
        static readonly List<Tween> _running = new List<Tween>();
        static bool _hooked;

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in _running.ToArray())
            {
                if (t.nested) continue;
                bool done;
                try
                {
                    done = t.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    t.killed = true;
                }
                if (done) _running.Remove(t);
            }
            _running.RemoveAll(t => t.nested);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!_hooked)
            {
                _hooked = true;
                Engine.WorldReset += () => _running.Clear();
            }
            Engine.AddUpdateHook(Update);
            _running.Add(tween);
            return tween;
        }

        internal static Tweener Make<TValue>(DOGetter<TValue> getter, DOSetter<TValue> setter, TValue end, float duration,
            Func<TValue, TValue, float, TValue> lerp, object target)
        {
            TValue start = default(TValue);
            var tween = new Tweener { duration = duration, target = target };
            tween.begin = () => start = getter();
            tween.apply = k => setter(lerp(start, end, k));
            tween.from = () =>
            {
                TValue now = getter();
                setter(end);
                end = now;
            };
            return Add(tween);
        }

        internal static float LerpFloat(float a, float b, float k) { return a + (b - a) * k; }

        internal static Vector3 LerpVector(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }

        internal static Color LerpColor(Color a, Color b, float k)
        {
            return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, LerpFloat, null);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => (int)Math.Round(a + (b - a) * k), null);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, LerpColor, null);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Make(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration, LerpFloat, null);
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        /// <summary>Kills the tweens whose id or target is the given one, completing them first if asked.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in _running.ToArray())
            {
                if (t.nested || t.killed || !t.Matches(targetOrId)) continue;
                if (complete) t.Finish();
                t.killed = true;
                _running.Remove(t);
                count++;
            }
            return count;
        }

        /// <summary>
        /// alsoCheckIfIsPlaying is ignored in this stub; with no pausing here, every running tween
        /// counts as playing.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in _running)
            {
                if (!t.nested && !t.killed && !t.complete && t.Matches(targetOrId)) return true;
            }
            return false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            t.id = objectId;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        /// <summary>The target jumps to the given end value and tweens back to where it was.</summary>
        public static Tweener From(this Tweener t)
        {
            t.from?.Invoke();
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static YieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete) t.Finish();
            t.killed = true;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        /// <summary>
        /// Snapping is ignored in this stub, here and in DOMoveY, while DOTween rounds the moved
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.position, v => target.position = v, endValue, duration, DOTween.LerpVector, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z),
                endValue, duration, DOTween.LerpFloat, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, DOTween.LerpVector, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion end = Quaternion.Euler(endValue.x, endValue.y, endValue.z);
            return DOTween.Make(() => target.rotation, q => target.rotation = q, end, duration, Quaternion.Slerp, target);
        }

        /// <summary>Shakes the scale by the punch, fading out, and ends where it started.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // Elasticity is ignored in this stub, and vibrato only sets how many half-waves the
            // sine makes; DOTween uses elasticity to set how far the scale swings back past its
            // start.
            return DOTween.Make(() => target.localScale, v => target.localScale = v, Vector3.zero, duration,
                (start, unused, k) => start + punch * (float)(Math.Sin(k * vibrato * Math.PI) * (1 - k)), target).SetEase(Ease.Linear);
        }

        /// <summary>Moves through the points in order, each leg taking an equal share of the time.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom,
            PathMode pathMode = PathMode.TopDown2D, int resolution = 10, Color? gizmoColor = null)
        {
            // Legs in this stub are straight lines, and pathType, pathMode, resolution and
            // gizmoColor are ignored, whereas DOTween's CatmullRom path curves through the points.
            return DOTween.Make(() => target.position, v => target.position = v, path[path.Length - 1], duration, (start, end, k) =>
            {
                var points = new List<Vector3> { start };
                points.AddRange(path);
                float f = k * (points.Count - 1);
                int i = Math.Min((int)f, points.Count - 2);
                return DOTween.LerpVector(points[i], points[i + 1], f - i);
            }, target);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return DOTween.Make(() => target.fieldOfView, v => target.fieldOfView = v, endValue, duration, DOTween.LerpFloat, target);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return DOTween.Make(() => target.intensity, v => target.intensity = v, endValue, duration, DOTween.LerpFloat, target);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.Make(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a),
                endValue, duration, DOTween.LerpFloat, target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(() => target.alpha, a => target.alpha = a, endValue, duration, DOTween.LerpFloat, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Make(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a),
                endValue, duration, DOTween.LerpFloat, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, c => target.color = c, endValue, duration, DOTween.LerpColor, target);
        }
    }

    public static class DOTweenModulePhysics2D
    {
        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
        {
            // This stub sets transform.position, whereas DOTween moves the body through
            // Rigidbody2D.MovePosition.
            return DOTween.Make(() => (Vector3)target.position, v => target.transform.position = v, (Vector3)endValue, duration,
                DOTween.LerpVector, target);
        }
    }
}
