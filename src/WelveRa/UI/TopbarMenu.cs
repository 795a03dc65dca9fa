/*
 * Keeps one static top bar that shows the view title and either the regular back button or an
 * alternative button with its own icon and click action. Its static methods all work through the
 * instance stored in Awake, so they can be called only after that Awake has run.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelveRa.UI
{
    /// <summary>
    /// The top bar with the view title and the back button, which the guest sees replaced by a
    /// login button.
    /// </summary>
    public sealed class TopbarMenu : MonoBehaviour
    {
        [SerializeField] private Text _title;
        [SerializeField] private MenuElement _backButton;
        [SerializeField] private Button _alternativeBackButton;
        [SerializeField] private Image _alternativeBackButtonIcon;

        /// <summary>
        /// The last TopbarMenu to wake replaces the stored instance.
        /// </summary>
        private static TopbarMenu _instance;

        private void Awake()
        {
            _instance = this;
        }

        public static void Show()
        {
            _instance.gameObject.SetActive(true);
        }

        public static void Hide()
        {
            _instance.gameObject.SetActive(false);
        }

        public static void SetTitle(string title)
        {
            _instance._title.text = title;
        }

        public static void ShowBackButton()
        {
            // Both back-button methods hide the alternative button first, so at most one back
            // button is visible.
            _instance._alternativeBackButton.gameObject.SetActive(false);
            _instance._backButton.Show();
        }

        public static void HideBackButton()
        {
            _instance._alternativeBackButton.gameObject.SetActive(false);
            _instance._backButton.Hide();
        }

        public static void ShowAlternativeBackButton(Sprite icon, UnityAction onClick)
        {
            _instance._backButton.Hide();
            _instance._alternativeBackButtonIcon.sprite = icon;
            // Earlier listeners are removed, so repeated calls do not stack click actions and only
            // the newest onClick runs.
            _instance._alternativeBackButton.onClick.RemoveAllListeners();
            _instance._alternativeBackButton.onClick.AddListener(onClick);
            _instance._alternativeBackButton.gameObject.SetActive(true);
        }
    }
}
