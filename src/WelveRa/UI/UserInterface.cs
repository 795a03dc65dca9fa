using System.Collections.Generic;
using UnityEngine;

namespace WelveRa.UI
{
    /// <summary>
    /// Root of all views. It keeps the view history for the back button and switches to the login
    /// screen, which is where the interface starts.
    /// </summary>
    public sealed class UserInterface : MonoBehaviour, IUserInterfaceService
    {
        [SerializeField] private LoginView _loginView;

        private readonly List<IMenuView> _views = new List<IMenuView>();
        private readonly Stack<MenuView> _history = new Stack<MenuView>();
        private MenuView _activeView;
        private bool _isReturning;

        private void Awake()
        {
            foreach (MenuView view in GetComponentsInChildren<MenuView>(true))
            {
                AddView(view);
            }
        }

        private void Start()
        {
            foreach (IMenuView view in _views)
            {
                ((Component) view).gameObject.SetActive(false);
            }

            ReturnToLoginScreen(false, string.Empty);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            HideActiveView();
            gameObject.SetActive(false);
        }

        public void HideActiveView()
        {
            if (_activeView == null)
            {
                return;
            }

            _activeView.Hide();
            _activeView = null;
        }

        public void AddView(IMenuView menuView)
        {
            _views.Add(menuView);
        }

        /// <summary>
        /// Hides the previous active view and, unless returning, keeps it for ReturnToPreviousView.
        /// </summary>
        internal void SetActiveView(MenuView view)
        {
            if (view == _activeView)
            {
                return;
            }

            if (_activeView != null)
            {
                _activeView.Hide();
                if (!_isReturning)
                {
                    _history.Push(_activeView);
                }
            }

            _activeView = view;
        }

        public void ReturnToPreviousView()
        {
            if (_history.Count == 0)
            {
                return;
            }

            _isReturning = true;
            _history.Pop().Show();
            _isReturning = false;
        }

        public void ReturnToLoginScreen(bool showMessage, string message)
        {
            HideActiveView();
            _history.Clear();
            LoadingScreen.Hide();

            _loginView.Show(showMessage ? message : string.Empty);
        }
    }
}
