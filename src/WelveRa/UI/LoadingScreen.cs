using UnityEngine;

namespace WelveRa.UI
{
    /// <summary>
    /// Full-screen loading overlay of the loader scene, reached through a static API so it outlives
    /// the additive load of the main scene.
    /// </summary>
    public sealed class LoadingScreen : MonoBehaviour
    {
        private static LoadingScreen _instance;

        private void Awake()
        {
            _instance = this;
        }

        public static void Show()
        {
            if (_instance != null)
            {
                _instance.gameObject.SetActive(true);
            }
        }

        public static void Hide()
        {
            if (_instance != null)
            {
                _instance.gameObject.SetActive(false);
            }
        }
    }
}
