using UnityEngine;
using BelvoTo.Utilities.Animation;

namespace WelveRa
{
    /// <summary>
    /// Fades the AR camera background in and out by fading a full-screen cover drawn over the
    /// camera video.
    /// </summary>
    public sealed class BackgroundHandler : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _cover;
        [SerializeField] private float _fadeDuration = 0.5f;

        private static BackgroundHandler _instance;

        private readonly FloatTweener _tweener = new FloatTweener();

        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Shows the camera background.
        /// </summary>
        public static void FadeIn()
        {
            FadeCoverTo(0f);
        }

        /// <summary>
        /// Hides the camera background behind the cover.
        /// </summary>
        public static void FadeAway()
        {
            FadeCoverTo(1f);
        }

        private static void FadeCoverTo(float alpha)
        {
            if (_instance == null)
            {
                return;
            }

            CanvasGroup cover = _instance._cover;
            _instance._tweener.Duration = _instance._fadeDuration;
            _instance._tweener.Start(cover.alpha, alpha, value => cover.alpha = value);
        }
    }
}
