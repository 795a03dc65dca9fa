using System;
using System.Collections;
using UnityEngine;

namespace BelvoTo.Utilities.Animation
{
    /// <summary>
    /// Interpolates a value from a start to an end over Duration seconds, evaluated through
    /// AnimationCurve (linear when null), calling onUpdate every frame and onFinished once at the
    /// end. Duration is read on every frame, so WithDuration may follow Start. Start restarts a
    /// running tween; Stop ends it without calling onFinished.
    /// </summary>
    public abstract class Tweener<T>
    {
        private int _run;

        public float Duration { get; set; } = 0.5f;

        public AnimationCurve AnimationCurve { get; set; }

        public Tweener<T> Start(T from, T to, Action<T> onUpdate, Action onFinished = null)
        {
            int run = ++_run;
            onUpdate(Interpolate(from, to, Evaluate(0f)));
            Runnable.Run(Tween(run, from, to, onUpdate, onFinished));
            return this;
        }

        public void Stop()
        {
            _run++;
        }

        public Tweener<T> WithDuration(float seconds)
        {
            Duration = seconds;
            return this;
        }

        public Tweener<T> WithOptions()
        {
            return this;
        }

        public Tweener<T> EvaluatedBy(AnimationCurve curve)
        {
            AnimationCurve = curve;
            return this;
        }

        protected abstract T Interpolate(T from, T to, float t);

        private float Evaluate(float t)
        {
            return AnimationCurve == null ? t : AnimationCurve.Evaluate(t);
        }

        private IEnumerator Tween(int run, T from, T to, Action<T> onUpdate, Action onFinished)
        {
            float elapsed = 0f;
            float t = 0f;
            while (t < 1f)
            {
                yield return null;
                if (run != _run)
                {
                    yield break;
                }

                elapsed += Time.deltaTime;
                t = Duration > 0f ? Mathf.Clamp01(elapsed / Duration) : 1f;
                onUpdate(Interpolate(from, to, Evaluate(t)));
            }

            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
