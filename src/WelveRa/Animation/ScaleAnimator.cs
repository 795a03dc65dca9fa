/*
 * Pulses the object's local scale between 1.3 and 1 with a tweener, starting the next leg from
 * OnFinished for as long as _isAnimating stays true.
 */
using UnityEngine;
using BelvoTo.Utilities.Animation;


namespace WelveRa.Animation {
    public sealed class ScaleAnimator : MonoBehaviour {

        [SerializeField]
        private AnimationCurve _animationCurve =
            AnimationCurve.Linear(0, 0f, 1, 1f);

        [SerializeField]
        private float _duration;

        private bool _isAnimating = false;
        private Vector3Tweener _tweener;

        public void StartAnimation() {
            _isAnimating = true;

            var targetScale = Vector3.one * 1.3f;

            // If the object is already bigger than unit scale, this leg shrinks it back to one, so
            // the legs alternate.
            if (transform.localScale.sqrMagnitude> Vector3.one.sqrMagnitude) {
                targetScale = Vector3.one;
            }

            // Each leg uses a new tweener that starts from the current scale, so restarting in
            // mid-pulse picks up where the scale is.
            _tweener = new Vector3Tweener();
            _tweener.Duration = _duration;
            _tweener.AnimationCurve = _animationCurve;

            _tweener.Start(transform.localScale, targetScale,
                OnAnimationUpdate,
                OnFinished);
        }

        public void StopAnimation() {
            _isAnimating = false;
            // _tweener is set only in StartAnimation, so this relies on StartAnimation having run
            // first.
            _tweener.Stop();
        }

        private void OnFinished() {
            // Clearing the flag ends the loop even if the tween still reports completion after
            // Stop.
            if (!_isAnimating) {
                return;
            }
            StartAnimation();
        }

        private void OnAnimationUpdate(Vector3 scale) {
            transform.localScale = scale;
        }

    }
}
