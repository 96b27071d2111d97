// Stand-in for DOTween and DOTween Pro (DG.Tweening; the plugin is not available outside Unity).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static bool hooked;

        /// <summary>
        /// Empty here; DOTween's call sets the capacity of its tween pools.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        internal static float Evaluate(Ease ease, float t)
        {
            // Only two eases exist here, and any value but Linear is taken as OutQuad: t = 0.5
            // gives 0.75.
            return ease == Ease.Linear ? t : 1f - (1f - t) * (1f - t);
        }

        internal static Tweener Add(Tweener tween)
        {
            if (!hooked)
            {
                hooked = true;
                Host.AfterCoroutines += Step;
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Kill(UnityEngine.Object target)
        {
            tweens.RemoveAll(t => ReferenceEquals(t.target, target));
        }

        private static void Step()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween))
                {
                    continue;
                }
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                if (tween.elapsed < tween.duration)
                {
                    tween.set(Vector3.Lerp(tween.from, tween.to, Evaluate(tween.ease, tween.elapsed / tween.duration)));
                    continue;
                }
                tweens.Remove(tween);
                tween.set(tween.to);
                try
                {
                    tween.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }
    }

    public class Tweener
    {
        internal readonly UnityEngine.Object target;
        internal readonly Action<Vector3> set;
        internal readonly float duration;
        internal Vector3 from, to;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        internal Tweener(UnityEngine.Object target, Vector3 from, Vector3 to, float duration, Action<Vector3> set)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.set = set;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener From()
        {
            Vector3 start = to;
            to = from;
            from = start;
            set(start);
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, target.localScale, new Vector3(endValue, endValue, endValue), duration, v => target.localScale = v));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, target.position, endValue, duration, v => target.position = v));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, target.localPosition, endValue, duration, v => target.localPosition = v));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, new Vector3(target.color.a, 0, 0), new Vector3(endValue, 0, 0), duration, v =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, v.x);
            }));
        }

        public static void DOKill(this Component target)
        {
            DOTween.Kill(target);
        }
    }

    /// <summary>
    /// Only a back-and-forth move of localPosition by endOffset with OutQuad; DOTween Pro's
    /// component offers many tween types set in the Inspector.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endOffset;
        public float duration = 1f;
        private Vector3 start;
        private float elapsed;
        private bool started;

        public bool IsPlaying { get; private set; }

        private void Start()
        {
            start = transform.localPosition;
            started = true;
            IsPlaying = true;
        }

        private void Update()
        {
            if (!IsPlaying || duration <= 0f)
            {
                return;
            }
            elapsed = (elapsed + Time.deltaTime) % (2f * duration);
            float t = elapsed < duration ? elapsed / duration : 2f - elapsed / duration;
            transform.localPosition = Vector3.Lerp(start, start + endOffset, DOTween.Evaluate(Ease.OutQuad, t));
        }

        public void DOPause()
        {
            IsPlaying = false;
        }

        public void DOPlay()
        {
            IsPlaying = started;
        }
    }
}
