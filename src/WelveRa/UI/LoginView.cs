/*
 * Handles the login screen for both guest and user logins. Each login first requests the guest
 * account's token and stores it as the default user token; a guest login then reuses that token,
 * while a user login requests its own token next. On success the token and username go into
 * UserAccessControl and the category view opens. On failure the error type picks the message, and
 * the buttons are enabled again.
 */
using WelveRa.Services;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI
{
    /// <summary>
    /// Login screen. Every login first signs in the guest account, whose token is the default user
    /// token, then the user, and opens the category view.
    /// </summary>
    internal sealed class LoginView : MonoBehaviour
    {
        /// <summary>
        /// The guest button logs in with this account, and LogIn compares against it to skip the
        /// second token request.
        /// </summary>
        internal const string GUEST_ACCOUNT = "guest.account@demo.example";

        [SerializeField] private InputField _emailField;
        [SerializeField] private InputField _passwordField;
        [SerializeField] private Button _loginButton;
        [SerializeField] private Button _guestButton;
        [SerializeField] private Text _messageText;
        /// <summary>
        /// Set in the scene; used both for the guest button and for the guest sign-in that starts
        /// every login.
        /// </summary>
        [SerializeField] private string _guestPassword;
        [SerializeField] private CategoryView.CategoryView _categoryView;

        private void Awake()
        {
            _loginButton.onClick.AddListener(() => LogIn(_emailField.text, _passwordField.text));
            _guestButton.onClick.AddListener(() => LogIn(GUEST_ACCOUNT, _guestPassword));
        }

        public void Show(string message)
        {
            gameObject.SetActive(true);
            SetInteractable(true);
            _messageText.text = message;
            // The login screen has no back button and an empty top-bar title.
            TopbarMenu.HideBackButton();
            TopbarMenu.SetTitle(string.Empty);
        }

        private void LogIn(string username, string password)
        {
            // Disabled so repeated clicks cannot start parallel logins; only OnLoginFailed or a
            // new Show enables the buttons again.
            SetInteractable(false);
            _messageText.text = "Logging in...";

            UserAccessControl accessControl = ServiceLocator.UserAccessService;
            // If the guest request fails, the user's own credentials are never sent and the guest
            // failure is shown.
            accessControl.GetAccessToken(GUEST_ACCOUNT, _guestPassword, guestTokens =>
            {
                // Only the first returned token is used, both here and for the user token.
                accessControl.DefaultUserToken = guestTokens[0];
                if (username == GUEST_ACCOUNT)
                {
                    OnLoggedIn(username, guestTokens[0]);
                    return;
                }

                accessControl.GetAccessToken(username, password,
                    tokens => OnLoggedIn(username, tokens[0]), OnLoginFailed);
            }, OnLoginFailed);
        }

        private void OnLoggedIn(string username, AccessToken token)
        {
            UserAccessControl accessControl = ServiceLocator.UserAccessService;
            accessControl.Token = token;
            accessControl.Username = username;

            // Only the password is cleared; the e-mail stays filled in for the next login.
            _passwordField.text = string.Empty;
            _messageText.text = string.Empty;
            gameObject.SetActive(false);
            _categoryView.Show();
        }

        private void OnLoginFailed(ErrorMessage errorMessage)
        {
            SetInteractable(true);
            switch (errorMessage.Type)
            {
                case ErrorMessage.ErrorType.BadLoginOrPass:
                    _messageText.text = "Wrong e-mail or password.";
                    break;
                case ErrorMessage.ErrorType.UserNotActive:
                    _messageText.text = "This user is not connected to the access control system.";
                    break;
                case ErrorMessage.ErrorType.ConnectionFailed:
                // Both connection errors share one message.
                case ErrorMessage.ErrorType.NoResponse:
                    _messageText.text = "No response from Access Server. Do you have internet?";
                    break;
                default:
                    _messageText.text = "Login failed. " + errorMessage.Error;
                    break;
            }
        }

        private void SetInteractable(bool interactable)
        {
            _loginButton.interactable = interactable;
            _guestButton.interactable = interactable;
        }
    }
}
