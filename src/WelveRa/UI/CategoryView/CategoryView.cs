/*
 * Top menu that lists categories as buttons split over two columns. Show fetches user access
 * manifests only when the access token differs from the last one seen. OnUserAccessManifestsReady
 * then either reuses the cached category array or requests category manifests and their content,
 * ending in OnCategoriesReceived, which rebuilds the buttons. Selecting a button hands the
 * category to the CaseView. The back button is hidden while this view is shown and restored when
 * it hides; guests get an alternative back button that leads to the login screen.
 */
using System.Collections.Generic;
using System.Linq;
using WelveRa.DataModel;
using WelveRa.Services;
using WelveRa.Services.Data;
using UnityEngine;
using UnityEngine.Events;

namespace WelveRa.UI.CategoryView
{
    internal sealed class CategoryView : MenuView
    {
        #region SerializeFields

        [Header("Prefabs")]
        [SerializeField] private GameObject _categoryButtonPrefab;

        [Header("Button Containers")]
        [SerializeField] private Transform _leftContainer;
        [SerializeField] private Transform _rightContainer;

        /// <summary>
        /// Icon for the alternative back button shown to the guest account.
        /// </summary>
        [Header("Button Sprites")]
        [SerializeField] private Sprite _loginButtonSprite = null;
        #endregion

        private UserInterface _userInterface;

        private readonly List<GameObject> _categoryButtons = new List<GameObject>();
        /// <summary>
        /// Token seen at the last category load, compared with == in Show and in
        /// OnUserAccessManifestsReady.
        /// </summary>
        private AccessToken _lastToken = null;
        /// <summary>
        /// Categories from the last load, reused while the token is unchanged.
        /// </summary>
        private ICategory[] _lastLoadedCategories = null;

        public override void Show()
        {
            base.Show();

            _userInterface = GetComponentInParent<UserInterface>();

            // This view is the top of the menu, so the back button is hidden.
            TopbarMenu.HideBackButton();

            Debug.Log("Getting User Access Manifests");
            UserAccessControl accessControl = ServiceLocator.UserAccessService;

            // A new token means the access manifests must be fetched first. Otherwise the ready
            // handler runs at once, synchronously.
            if (accessControl.Token != _lastToken)
            {
                accessControl.GetUserAccessManifests(OnUserAccessManifestsReady, OnUserAccessManifestsError);
            }
            else
            {
                OnUserAccessManifestsReady();
            }
        }


        private void OnLoginButtonClicked()
        {
            // Empty message because the user chose to log in; there is no error to show.
            _userInterface.ReturnToLoginScreen(false, string.Empty);
        }

        /// <summary>
        /// Every error leaves the menu for the login screen, and the error Type picks the text
        /// shown to the user.
        /// </summary>
        private void OnUserAccessManifestsError(ErrorMessage errorMessage)
        {
            switch (errorMessage.Type)
            {
                case ErrorMessage.ErrorType.TokenExpired:
                    _userInterface.ReturnToLoginScreen(true,"Login expired.\nPlease log in again.");
                    break;
                case ErrorMessage.ErrorType.NoResponse:
                    _userInterface.ReturnToLoginScreen(true,
                        "No response from Access Server. Do you have internet?");
                    break;
                case ErrorMessage.ErrorType.UnknownServerError:
                    _userInterface.ReturnToLoginScreen(true, "Unknown Access Server error." + errorMessage.Error);
                    Debug.LogError("Unknown Access Server error on login.");
                    break;
                case ErrorMessage.ErrorType.UnknownError:
                    _userInterface.ReturnToLoginScreen(true, "Unknown app error." + errorMessage.Error);
                    Debug.LogError("Unknown app error when trying to login.");
                    break;
                case ErrorMessage.ErrorType.ConnectionFailed:
                    _userInterface.ReturnToLoginScreen(true,"No internet connection detected.\nPlease connect to the internet.");
                    Debug.Log(errorMessage.Type);
                    break;
                default:
                    _userInterface.ReturnToLoginScreen(true,"Unhandled error on UserAccessManifestsError.\n" +
                                                                       errorMessage.Error);
                    Debug.LogError("Unhandled error on UserAccessManifestsError. " +
                                                     errorMessage.Error);
                    break;
            }
        }

        private void OnUserAccessManifestsReady()
        {
            Debug.Log("User Access Manifests received");

            Debug.Log("Getting Category Manifests");
            UserAccessControl accessControl = ServiceLocator.UserAccessService;

            // Must be computed before _lastToken is updated on the next line, or a change of user
            // would never be detected.
            bool isUserChanged = _lastToken != accessControl.Token;

            _lastToken = accessControl.Token;

            // The guest account, matched by exact username, gets a login button in place of the
            // back button.
            if (accessControl.Username == LoginView.GUEST_ACCOUNT)
            {
                TopbarMenu.ShowAlternativeBackButton(_loginButtonSprite, OnLoginButtonClicked);
            }

            DataService dataService = ServiceLocator.GetDataService();

            System.Action<float> onProgress = (float progress) => {

            };

            // Always request the necessary Manifests if the user has changed.
            if (isUserChanged || _lastLoadedCategories == null || _lastLoadedCategories.Length == 0)
            {
                // Cleared before the request, so it is set again only when OnCategoriesReceived
                // completes.
                _lastLoadedCategories = null;
                dataService.GetCategoryManifests(onProgress, OnCategoryManifestsReady);
                return;
            }
            // Same user and a non-empty cache: the buttons are rebuilt without any service call.
            OnCategoriesReceived(_lastLoadedCategories.ToList());
        }

        protected override void HideView()
        {
            base.HideView();

            // Buttons are destroyed but left in _categoryButtons; OnCategoriesReceived destroys
            // them again and clears the list before adding new ones.
            foreach (GameObject button in _categoryButtons)
            {
                Destroy(button);
            }

            // Restores the back button that Show hid.
            TopbarMenu.ShowBackButton();
        }

        private void OnCategoryManifestsReady(List<CategoryManifest> categoryManifests)
        {
            Debug.Log("Getting Category content");
            DataService dataService = ServiceLocator.GetDataService();

            // Second step of the fetch: the manifests are turned into ICategory content, which
            // arrives in OnCategoriesReceived.
            dataService.GetCategoryContent(categoryManifests, onProgress =>
            {
            }, OnCategoriesReceived);
        }

        /// <summary>
        /// Shared end of both the fetch path and the cache path.
        /// </summary>
        private void OnCategoriesReceived(List<ICategory> categories)
        {
            // Clear scroll-list
            foreach (GameObject button in _categoryButtons)
            {
                Destroy(button);
            }
            _categoryButtons.Clear();

            // Sorted before layout, so column placement follows the ICategory ordering and stays
            // the same between loads.
            categories.Sort();
            
            for (int i = 0; i < categories.Count; i++)
            {
                Transform parent = _leftContainer;
                // Buttons alternate between containers. Indices for which IsOdd is true go right
                // and the rest go left, so the two columns fill in turn.
                if (i.IsOdd())
                {
                    parent = _rightContainer;
                }
                GameObject button = Instantiate(_categoryButtonPrefab, parent, false);
                CategoryButton categoryButton = button.GetComponent<CategoryButton>();

                _categoryButtons.Add(button);
                
                ICategory category = categories[i];
                categoryButton.SetCategory(category, SelectCategory);
            }

            // Cached after sorting, so the cache path passes in an array that is already ordered.
            _lastLoadedCategories = categories.ToArray();

            Debug.Log("Category content received.");

            // Hide loading screen
            OnLoadingFinished();
        }

        private void SelectCategory(ICategory category)
        {
            // Searches the children of this view's parent, inactive ones included, because the
            // case view may currently be hidden.
            CaseView.CaseView caseView = transform.parent.GetComponentInChildren<CaseView.CaseView>(true);
            caseView.ShowCasesFor(category);
        }

    }
}
