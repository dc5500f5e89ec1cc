// Stand-in for the DOTween tweening package (DG.Tweening), written for this project from the
// calls its scripts make. Not DOTween's code. Tweens run in Engine.Frame over their duration, end
// on their end value and then call OnComplete; a sequence runs its parts on one timeline.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum ShakeRandomnessMode { Full }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, completed, killed, nested;
        internal TweenCallback onComplete, onPlay;
        int loop;
        float elapsed;

        public void Kill() => killed = true;

        internal void Tick(float dt) => GotoTime(elapsed += dt);

        /// <summary>Puts the tween at time t since it started, running what lies on the way.</summary>
        internal void GotoTime(float t)
        {
            if (killed || completed)
                return;
            if (!started)
            {
                started = true;
                Begin();
                onPlay?.Invoke();
            }
            if (duration <= 0f || (loops >= 0 && t >= duration * loops))
            {
                for (; loop < Math.Max(loops, 1) - 1 && !killed; loop++)
                {
                    Render(duration);
                    Restart();
                }
                if (!killed)
                    Render(duration);
                if (!killed)
                {
                    completed = true;
                    onComplete?.Invoke();
                }
                return;
            }
            int now = (int)(t / duration);
            for (; loop < now && !killed; loop++)
            {
                Render(duration);
                Restart();
            }
            if (!killed)
                Render(t - now * duration);
        }

        internal void Rewind()
        {
            started = completed = false;
            loop = 0;
            elapsed = 0;
        }

        protected float Eased(float t)
        {
            float x = duration <= 0f ? 1f : Math.Clamp(t / duration, 0f, 1f);
            return ease == Ease.Linear ? x : 1 - (1 - x) * (1 - x);
        }

        protected abstract void Begin();
        protected abstract void Render(float t);
        protected abstract void Restart();
    }

    public class Tweener : Tween
    {
        readonly Action<float> render;
        readonly Action begin, restart;

        internal Tweener(object target, float duration, Action begin, Action<float> render, Action restart)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.render = render;
            this.restart = restart;
        }

        internal float Progress(float t) => Eased(t);

        protected override void Begin() => Safely(begin);

        protected override void Render(float t)
        {
            if (target is UnityEngine.Object o && !o)
                return; // the target was destroyed
            Safely(() => render(t));
        }

        /// <summary>A tween whose target can't be read or set is killed, and its sequence goes on.</summary>
        void Safely(Action step)
        {
            try
            {
                step();
            }
            catch (NullReferenceException e)
            {
                Debug.LogWarning("tween target missing, tween killed: " + e.Message);
                killed = true;
            }
        }

        protected override void Restart() => restart();
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();

        internal Sequence() => ease = Ease.Linear;

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.nested = true;
                DOTween.active.Remove(tween);
            }
            items.Add(new Item { at = at, tween = tween, callback = callback });
            duration = Math.Max(duration, at + (tween == null ? 0 : tween.duration * Math.Max(tween.loops, 1)));
        }

        protected override void Begin() { }

        protected override void Render(float t)
        {
            foreach (var item in items.OrderBy(i => i.at).ToList())
            {
                if (killed)
                    return;
                if (t < item.at)
                    continue;
                if (item.callback != null && !item.fired)
                {
                    item.fired = true;
                    item.callback();
                }
                else if (item.tween != null)
                {
                    item.tween.GotoTime(t - item.at);
                }
            }
        }

        protected override void Restart()
        {
            foreach (var item in items)
            {
                item.fired = false;
                item.tween?.Rewind();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween() => Engine.TweenStep += Update;

        public static Sequence Sequence() => Register(new Sequence());

        internal static T Register<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        public static int Kill(object target)
        {
            var found = active.Where(t => t.target == target || (t.target is UnityEngine.Object o && o == target as UnityEngine.Object)).ToList();
            found.ForEach(t => t.Kill());
            return found.Count;
        }

        static void Update()
        {
            foreach (var t in active.ToList())
            {
                if (t.killed || t.nested || (t.target is UnityEngine.Object o && !o))
                {
                    active.Remove(t);
                    continue;
                }
                try
                {
                    t.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: what a callback throws is logged, and that tween ends.
                    Debug.LogException(e);
                    t.Kill();
                }
                if (t.killed || t.completed)
                    active.Remove(t);
            }
        }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T from = default, to = end;
            Tweener tweener = null;
            tweener = new Tweener(target, duration,
                () => { from = get(); to = tweener.relative ? add(from, end) : end; },
                t => set(lerp(from, to, tweener.Progress(t))),
                () => set(from));
            return Register(tweener);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        /// <summary>Tweens play by themselves from the next frame; Play only says so.</summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.Lerp(a, b, t);
        static Vector2 Lerp(Vector2 a, Vector2 b, float t) => Vector2.Lerp(a, b, t);
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.position, v => target.position = v, endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp, (a, b) => a + b);

        /// <summary>
        /// The mode argument is ignored and Euler angles are interpolated as plain numbers: turning
        /// from 350 to 10 degrees sweeps back through 180, where DOTween's Fast mode takes the
        /// short 20-degree path.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full) =>
            Shake(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), duration, strength, vibrato, fadeOut);

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full) =>
            Shake(target.transform, () => target.transform.position, v => target.transform.position = v, duration, strength, vibrato, fadeOut);

        /// <summary>Swings around the start value vibrato times a second and ends on it.</summary>
        static Tweener Shake(Transform target, Func<Vector3> get, Action<Vector3> set, float duration, float strength, int vibrato, bool fadeOut)
        {
            var origin = Vector3.zero;
            // The randomness and randomnessMode arguments are ignored, and the whole shake runs
            // along this one random direction, picked when the tween is made; DOTween picks a new
            // direction at each vibration.
            var direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            return DOTween.Register(new Tweener(target, duration,
                () => origin = get(),
                t =>
                {
                    float power = t >= duration ? 0 : strength * (fadeOut ? 1 - t / duration : 1);
                    set(origin + direction * (power * (float)Math.Sin(2 * Math.PI * vibrato * t)));
                },
                () => set(origin)));
        }

        /// <summary>
        /// The complete argument is ignored, so tweens are only stopped where they are; in DOTween,
        /// passing true first jumps them to their end values and runs their OnComplete callbacks.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.To(target, () => target.volume, v => target.volume = v, endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp, (a, b) => a + b);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Lerp, (a, b) => a + b);

        static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
    }
}
