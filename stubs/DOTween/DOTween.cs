// Stand-in for DOTween (DG.Tweening, with its UI and Sprite shortcuts): tweens and sequences run over the
// frames on scaled time, set their end values and call OnComplete; Kill, Complete and Rewind act on every
// tween of a target or id.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public abstract class Tween
    {
        public object id;
        internal object target;
        internal float duration, elapsed;
        internal bool autoKill = true, killed, completed, paused, started, speedBased, nested;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onUpdate;

        /// <summary>Moves the tween to a time on its own timeline.</summary>
        internal abstract void Goto(float time);
        internal virtual void Begin() { started = true; }

        internal void Update(float dt)
        {
            if (killed || completed || paused) return;
            if (!started) Begin();
            elapsed = Math.Min(elapsed + dt, duration);
            Goto(elapsed);
            onUpdate?.Invoke();
            if (elapsed >= duration) Complete();
        }

        internal void Complete()
        {
            if (killed || completed) return;
            if (!started) Begin();
            elapsed = duration;
            Goto(duration);
            completed = true;
            onComplete?.Invoke();
            if (autoKill) killed = true;
        }

        internal void Rewind()
        {
            if (killed) return;
            if (started) Goto(0);
            elapsed = 0;
            completed = false;
            paused = true;
        }

        internal bool Matches(object targetOrId) => Equals(target, targetOrId) || (id != null && id.Equals(targetOrId));
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> m_Setup;
        Action<float> m_Apply;
        internal Func<float, float> speedToDuration;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target; this.duration = duration; m_Setup = setup;
            DOTween.Add(this);
        }

        internal override void Begin()
        {
            base.Begin();
            m_Apply = m_Setup();
        }

        internal override void Goto(float time) => m_Apply(duration <= 0 ? 1 : EaseFunctions.Apply(ease, time / duration));
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> m_Tweens = new List<KeyValuePair<float, Tween>>();
        readonly List<KeyValuePair<float, TweenCallback>> m_Callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float m_LastTime = -1;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            t.nested = true;
            DOTween.Remove(t);
            m_Tweens.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            m_Callbacks.Add(new KeyValuePair<float, TweenCallback>(atPosition, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Goto(float time)
        {
            float t = duration <= 0 ? time : EaseFunctions.Apply(ease, time / duration) * duration;
            if (t < m_LastTime)
            {
                // Rewinding: children go back in reverse order.
                for (int i = m_Tweens.Count - 1; i >= 0; i--) GotoChild(m_Tweens[i], t);
                m_LastTime = t;
                return;
            }
            foreach (var child in m_Tweens.ToList()) GotoChild(child, t);
            foreach (var cb in m_Callbacks.ToList())
                if (cb.Key > m_LastTime && cb.Key <= t || (cb.Key == 0 && m_LastTime < 0)) cb.Value();
            m_LastTime = t;
        }

        static void GotoChild(KeyValuePair<float, Tween> child, float t)
        {
            var tw = child.Value;
            if (t < child.Key && !tw.started) return;
            if (!tw.started) tw.Begin();
            float local = Math.Max(0, Math.Min(t - child.Key, tw.duration));
            tw.elapsed = local;
            tw.Goto(local);
            if (local >= tw.duration && !tw.completed) { tw.completed = true; tw.onComplete?.Invoke(); }
            else if (local < tw.duration) tw.completed = false;
        }
    }

    public class TweenParams
    {
        internal bool speedBased;
        internal Ease ease = Ease.Unset;
        internal TweenCallback onComplete;
        public TweenParams SetSpeedBased(bool isSpeedBased = true) { speedBased = isSpeedBased; return this; }
        public TweenParams SetEase(Ease e) { ease = e; return this; }
        public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
    }

    static class EaseFunctions
    {
        internal static float Apply(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    float s2 = s * 1.525f;
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    t -= 2;
                    return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static void Add(Tween t)
        {
            s_Tweens.Add(t);
            if (!s_Hooked) { s_Hooked = true; Engine.Tick += Update; }
        }
        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in s_Tweens.ToList())
            {
                if (t.killed) continue;
                try { t.Update(dt); }
                catch (Exception e) { t.killed = true; Engine.LogException(e); }
            }
            s_Tweens.RemoveAll(t => t.killed);
        }

        /// <summary>Forgets every tween, for a new world.</summary>
        public static void Clear() { s_Tweens.Clear(); s_Hooked = false; }

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToList())
                if (!t.killed && t.Matches(targetOrId)) { if (complete) t.Complete(); t.killed = true; n++; }
            return n;
        }

        public static int Complete(object targetOrId)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToList())
                if (!t.killed && t.Matches(targetOrId)) { t.Complete(); n++; }
            return n;
        }

        /// <summary>
        /// includeDelay is ignored in this stub, which has no tween delays.
        /// </summary>
        public static int Rewind(object targetOrId, bool includeDelay = true)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToList())
                if (!t.killed && t.Matches(targetOrId)) { t.Rewind(); n++; }
            return n;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new Tweener(setter, duration, () => { int from = getter(); return k => setter((int)Math.Round(from + (endValue - from) * k)); });

        internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end) =>
            new Tweener(target, duration, () => { float from = get(); return k => set(from + (end - from) * k); });

        internal static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            new Tweener(target, duration, () => { var from = get(); return k => set(from + (end - from) * k); });
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetAs<T>(this T t, TweenParams p) where T : Tween
        {
            if (p.ease != Ease.Unset) t.ease = p.ease;
            if (p.onComplete != null) t.onComplete = p.onComplete;
            t.speedBased = p.speedBased;
            if (p.speedBased && t is Tweener tw && tw.speedToDuration != null) t.duration = tw.speedToDuration(t.duration);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here, as it is in DOMoveX, the anchor moves and DOJump.
        /// DOTween rounds the tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            var tw = DOTween.Vector(t, duration, () => t.position, v => t.position = v, endValue);
            tw.speedToDuration = speed => speed <= 0 ? 0 : Vector3.Distance(t.position, endValue) / speed;
            return tw;
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, duration, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue);

        /// <summary>
        /// Only RotateMode.Fast is handled specially here. WorldAxisAdd and LocalAxisAdd still
        /// rotate to endValue as absolute angles, whereas DOTween adds endValue to the current
        /// rotation in those modes.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(t, duration, () =>
            {
                var from = t.eulerAngles;
                var to = endValue;
                if (mode == RotateMode.Fast)
                    to = new Vector3(Shortest(from.x, to.x), Shortest(from.y, to.y), Shortest(from.z, to.z));
                return k => t.rotation = Quaternion.Euler(from + (to - from) * k);
            });

        static float Shortest(float from, float to)
        {
            float d = ((to - from) % 360 + 540) % 360 - 180;
            return from + d;
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Vector(t, duration, () => t.localScale, v => t.localScale = v, endValue);

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            DOTween.Float(t, duration, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), endValue);

        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 byValue, float duration) =>
            new Tweener(t, duration, () =>
            {
                var applied = Vector3.zero;
                return k => { var now = byValue * k; t.localScale += now - applied; applied = now; };
            });

        /// <summary>
        /// All punches and shakes in this stub use one damped sine around the start value with a
        /// fixed offset. Elasticity, randomness and fadeOut are ignored, and a shake moves back and
        /// forth along one fixed direction, unlike DOTween, whose shakes move in random directions.
        /// </summary>
        static Tweener Oscillate(object target, float duration, int vibrato, Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset) =>
            new Tweener(target, duration, () =>
            {
                var from = get();
                return k => set(k >= 1 ? from : from + offset(k) * (1 - k) * (float)Math.Sin(k * Math.PI * Math.Max(1, vibrato)));
            });

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Oscillate(t, duration, vibrato, () => t.localEulerAngles, v => t.localEulerAngles = v, k => punch);

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Oscillate(t, duration, vibrato, () => t.localScale, v => t.localScale = v, k => punch);

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Oscillate(t, duration, vibrato, () => t.localPosition, v => t.localPosition = v, k => new Vector3(strength, strength, 0));

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Oscillate(t, duration, vibrato, () => t.localScale, v => t.localScale = v, k => new Vector3(strength, strength, 0));

        public static Tweener DOShakePosition(this Camera c, float duration, float strength = 3, int vibrato = 10, float randomness = 90) =>
            c.transform.DOShakePosition(duration, strength, vibrato, randomness);

        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var seq = DOTween.Sequence();
            seq.target = t;
            seq.Append(new Tweener(t, duration, () =>
            {
                var from = t.position;
                int jumps = Math.Max(1, numJumps);
                return k =>
                {
                    var p = from + (endValue - from) * k;
                    float local = k * jumps % 1f;
                    if (k >= 1) local = 0;
                    p.y += jumpPower * 4 * local * (1 - local);
                    t.position = p;
                };
            }));
            return seq;
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, duration, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, duration, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue);

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration) =>
            DOTween.Float(c, duration, () => c.orthographicSize, v => c.orthographicSize = v, endValue);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Float(g, duration, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            DOTween.Float(r, duration, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, endValue);

        public static Tweener DOValue(this Slider s, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(s, duration, () => s.value, v => s.value = snapping ? (float)Math.Round(v) : v, endValue);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
