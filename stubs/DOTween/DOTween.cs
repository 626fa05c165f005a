// Stand-in for the DOTween library: the tweens the scripts create, played on the engine's frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T value);

    public enum Ease { Unset, Linear, OutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;             // position inside the current loop
        internal int loops = 1;             // -1: forever
        internal int completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, isPlaying = true, isBackwards, isComplete, killed;
        internal TweenCallback onComplete, onStepComplete;
        internal Action<float> apply;       // sets the target at an eased 0..1 position

        internal void Goto(float position)
        {
            float t = duration <= 0 ? 1 : Mathf.Clamp01(position / duration);
            // Only Yoyo is handled here, so Incremental plays like Restart in this stub, while
            // DOTween adds the change again on each loop.
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1 - t;
            apply(ease == Ease.Linear ? t : t * (2 - t));
        }

        internal void Update(float dt)
        {
            if (isBackwards)
            {
                elapsed -= dt;
                if (elapsed <= 0 && completedLoops > 0)
                {
                    completedLoops--;
                    elapsed += duration;
                }
                else if (elapsed <= 0)
                {
                    elapsed = 0;
                    isPlaying = false;
                    Goto(0);
                    if (onStepComplete != null) onStepComplete();
                    return;
                }
                Goto(elapsed);
                return;
            }
            elapsed += dt;
            while (elapsed >= duration && !isComplete)
            {
                if (loops != -1 && completedLoops + 1 >= loops)
                {
                    elapsed = duration;
                    Goto(elapsed);
                    isComplete = true;
                    isPlaying = false;
                    if (onStepComplete != null) onStepComplete();
                    if (onComplete != null) onComplete();
                    if (autoKill) this.Kill();
                    return;
                }
                completedLoops++;
                elapsed -= duration;
                if (onStepComplete != null) onStepComplete();
            }
            Goto(elapsed);
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Create(object target, float duration, Action<float> apply)
        {
            Tweener tween = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            EngineHost.AfterUpdate -= Tick;
            EngineHost.AfterUpdate += Tick;
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static IEnumerable<Tween> TweensOf(object target)
        {
            return tweens.FindAll(t => ReferenceEquals(t.target, target));
        }

        static void Tick()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                // A tween whose target was destroyed is killed, like DOTween's safe mode.
                if (tween.target is UnityEngine.Object && (UnityEngine.Object)tween.target == null)
                {
                    tween.Kill();
                }
                else if (tween.isPlaying && !tween.killed)
                {
                    tween.Update(Time.deltaTime);
                }
            }
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = getter();
            return Create(null, duration, t => setter(Vector2.Lerp(start, endValue, t)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = getter();
            return Create(null, duration, t => setter(Vector3.Lerp(start, endValue, t)));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = target.localPosition.y;
            return DOTween.Create(target, duration, t =>
            {
                Vector3 p = target.localPosition;
                float y = Mathf.Lerp(start, endValue, t);
                target.localPosition = new Vector3(p.x, snapping ? Mathf.Round(y) : y, p.z);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = target.localRotation;
            Quaternion end = Quaternion.Euler(endValue);
            // The mode argument is ignored and Slerp always takes the shortest turn, unlike
            // DOTween, where FastBeyond360 and the axis-add modes can turn past 180 degrees.
            return DOTween.Create(target, duration, t => target.localRotation = Quaternion.Slerp(start, end, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Create(target, duration, t => target.localScale = Vector3.Lerp(start, endValue, t));
        }

        /// <summary>
        /// Plays forward every tween whose target is this component.
        /// </summary>
        public static int DOPlayForward(this Component target)
        {
            return PlayAll(target, TweenExtensions.PlayForward);
        }

        public static int DOPlayBackwards(this Component target)
        {
            return PlayAll(target, TweenExtensions.PlayBackwards);
        }

        static int PlayAll(Component target, Action<Tween> play)
        {
            int count = 0;
            foreach (Tween tween in DOTween.TweensOf(target))
            {
                play(tween);
                count++;
            }
            return count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// Replaces the earlier callback.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed && !(t.isComplete && !t.isBackwards)) t.isPlaying = true;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null || t.killed) return;
            t.isBackwards = false;
            t.isPlaying = !t.isComplete;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || t.killed) return;
            t.isBackwards = true;
            t.isComplete = false;
            t.isPlaying = t.elapsed > 0 || t.completedLoops > 0;
        }

        /// <summary>
        /// A null tween is ignored.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete)
            {
                t.elapsed = t.duration;
                t.Goto(t.duration);
            }
            t.killed = true;
            t.isPlaying = false;
            DOTween.Remove(t);
        }
    }
}
