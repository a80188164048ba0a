// Stand-in for DOTween (DG.Tweening): colour and local-Y tweens advanced by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Holds only two values; DOTween's Ease has many more curves, such as InQuad or OutBounce.
    /// </summary>
    public enum Ease { Unset, Linear }

    /// <summary>
    /// Lacks the Kill, Pause and Restart controls that DOTween offers for every tween.
    /// </summary>
    public abstract class Tween
    {
        public float Duration { get; protected set; }
        public float Elapsed { get; internal set; }
        public Ease Ease { get; protected set; } = Ease.Unset;

        internal abstract UnityEngine.Object Target { get; }
        internal abstract void Apply(float easedProgress);
        internal abstract void Complete();
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object _target;
        readonly Action<float> _apply;
        TweenCallback _onComplete;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            _target = target;
            Duration = duration;
            _apply = apply;
            TweenRunner.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            Ease = ease;
            return this;
        }

        /// <summary>A finished tween stops either way (nothing here rewinds or restarts it).</summary>
        public Tweener SetAutoKill(bool autoKill)
        {
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        internal override UnityEngine.Object Target
        {
            get { return _target; }
        }

        internal override void Apply(float easedProgress)
        {
            _apply(easedProgress);
        }

        internal override void Complete()
        {
            if (_onComplete != null) _onComplete();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            Color start = target.color;
            return new Tweener(target, duration, p => target.color = new Color(
                Lerp(start.r, endValue.r, p), Lerp(start.g, endValue.g, p),
                Lerp(start.b, endValue.b, p), Lerp(start.a, endValue.a, p)));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = target.localPosition.y;
            return new Tweener(target, duration, p =>
            {
                Vector3 position = target.localPosition;
                float y = Lerp(start, endValue, p);
                position.y = snapping ? (float)Math.Round(y) : y;
                target.localPosition = position;
            });
        }

        static float Lerp(float from, float to, float p)
        {
            return p >= 1f ? to : from + (to - from) * p;
        }
    }

    // Hidden MonoBehaviour that advances every live tween by Time.deltaTime each frame.
    internal class TweenRunner : MonoBehaviour
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static TweenRunner _runner;

        internal static void Add(Tween tween)
        {
            // Unity-null also after the host destroyed it (e.g. UnityEngine.Host.Reset()); tweens left
            // from the dead runner are dropped with it.
            if (_runner == null)
            {
                _tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            _tweens.Add(tween);
        }

        void Update()
        {
            Step(Time.deltaTime);
        }

        static void Step(float deltaTime)
        {
            // Tweens created by an OnComplete start on the next frame.
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.Target == null)
                {
                    _tweens.Remove(tween);
                    continue;
                }
                tween.Elapsed = Math.Min(tween.Elapsed + deltaTime, tween.Duration);
                float progress = tween.Duration > 0f ? tween.Elapsed / tween.Duration : 1f;
                tween.Apply(Evaluate(tween.Ease, progress));
                if (progress >= 1f)
                {
                    _tweens.Remove(tween);
                    try
                    {
                        tween.Complete();
                    }
                    catch (Exception e)
                    {
                        // Logged like a throwing Update, without holding up the other tweens.
                        Debug.LogError("DOTween OnComplete threw " + e);
                    }
                }
            }
        }

        static float Evaluate(Ease ease, float t)
        {
            // Unset is DOTween's default ease, OutQuad.
            return ease == Ease.Linear ? t : 1f - (1f - t) * (1f - t);
        }
    }
}
