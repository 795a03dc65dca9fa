/*
 * Gate shown before the main UI. The content and top bar stay hidden until the user ticks both
 * boxes and accepts. If the version stored at the last acceptance matches the running build's
 * version, the disclaimer is skipped at start.
 */
using WelveRa.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelveRa.UI
{
    public class DisclaimerView : MonoBehaviour
    {
        public bool DebugMode;

        public Toggle TickBox1;
        public Toggle TickBox2;

        public Button AcceptButton;

        public GameObject ContentView;
        public GameObject TopBar;

        private void Start()
        {
            ContentView.SetActive(false);
            TopBar.SetActive(false);
            AcceptButton.interactable = false;

            TickBox1.isOn = false;
            TickBox2.isOn = false;

            TickBox1.onValueChanged.AddListener(isOn => { CheckTickBoxes(); });
            TickBox2.onValueChanged.AddListener(isOn => { CheckTickBoxes(); });

            AcceptButton.onClick.AddListener(OnAcceptButtonPressed);

            // Check if version number is equal to equal to the version number of the current build.
            // If yes, loadLogin.
            // Else Show Disclaimer.

            string versionNumber = PlayerPrefs.GetString("VersionNumber");
            string currentVersionNumber = VersionControl.GetVersion();

            // Nothing stored yet means no earlier acceptance, so the disclaimer stays up.
            if (string.IsNullOrEmpty(versionNumber))
            {
                return;
            }

            // A stored version from a different build also leaves the disclaimer up, so each new
            // version must be accepted again.
            if (versionNumber == currentVersionNumber)
            {
                LoadLogin();
            }
        }

        private void OnAcceptButtonPressed()
        {
            // Records the accepted version so later starts of the same build skip this screen.
            PlayerPrefs.SetString("VersionNumber", VersionControl.GetVersion());

            LoadLogin();
        }

        private void CheckTickBoxes()
        {
            AcceptButton.interactable = TickBox1.isOn && TickBox2.isOn;
        }

        private void LoadLogin()
        {
            ContentView.SetActive(true);
            TopBar.SetActive(true);
            // Reveals the main UI, then deactivates the disclaimer object itself.
            gameObject.SetActive(false);
        }
    }
}
