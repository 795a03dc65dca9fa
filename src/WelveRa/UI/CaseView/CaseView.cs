/*
 * Lists the cases of one category as buttons and handles opening and deleting them. ShowCasesFor
 * either rebuilds the buttons from the cached case array or runs an asynchronous chain: case
 * manifests from the data service, then a bulk access check that records each case's public flag
 * by name, then case description content, and finally OnCasesReceived, which spawns one button per
 * case. Clicking an accessible case runs a per-case access check before handing the case to the
 * exploration view. Denied cases and delete requests go through a shared popup. _selectedCase
 * carries the clicked case from the button handlers to the popup and access callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using WelveRa.DataModel;
using WelveRa.Services;
using WelveRa.Services.Data;
using WelveRa.UI.ExplorationView;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.CaseView
{
    internal sealed class CaseView : MenuView
    {
        #region SerializeFields

        [SerializeField] private GameObject _caseButtonPrefab;
        [SerializeField] private Transform _contentTransform;

        [SerializeField] private GameObject _popupPanel;
        [SerializeField] private Text _popupText;

        [SerializeField] private Button _popupConfirmButton;
        [SerializeField] private Button _popupCancelButton;
        [SerializeField] private Button _popupOKButton;
        #endregion

        private ScrollRect _scrollRect;

        /// <summary>
        /// Category whose cases are listed. Its Name is the top bar title, and its manifest Path
        /// decides whether the case cache is still valid.
        /// </summary>
        private ICategory _activeCategory;

        private readonly List<GameObject> _caseButtonInstances = new List<GameObject>();

        private UserInterface _userInterface;

        /// <summary>
        /// Cache key. _lastLoadedCases is reused only while UserAccessService.Token still compares
        /// equal to this value.
        /// </summary>
        private AccessToken _lastToken = null;
        private ICase[] _lastLoadedCases = null;
        /// <summary>
        /// Set after a deletion so the next ShowCasesFor fetches again instead of reusing the
        /// cache.
        /// </summary>
        private bool _casesDirty = false;

        /// <summary>
        /// Maps case name to public flag. OnCaseAccessChecked fills it and OnCasesReceived reads it
        /// back; entries persist across categories and are overwritten on each check.
        /// </summary>
        private Dictionary<string, bool> _casePublicAccess;

        /// <summary>
        /// The case last clicked. OnPopupConfirm deletes it and the access callbacks open or rebind
        /// it, so it is set before any popup or access check starts.
        /// </summary>
        private ICase _selectedCase;

        private void Awake()
        {
            // OK shares the cancel handler because it only dismisses the popup.
            _popupConfirmButton.onClick.AddListener(OnPopupConfirm);
            _popupCancelButton.onClick.AddListener(OnPopupCancel);
            _popupOKButton.onClick.AddListener(OnPopupCancel);
            _casePublicAccess = new Dictionary<string, bool>();
      
        }
        protected override string GetTopbarTitle()
        {
            return _activeCategory.Name;
        }

        /// <summary>
        /// Example: reopening the same category with the same token and no deletion since rebuilds
        /// the buttons from _lastLoadedCases without any service call. Any other situation starts
        /// the fetch chain at GetCaseManifests.
        /// </summary>
        public void ShowCasesFor(ICategory category)
        {
            // Switching to a category with a different manifest Path drops the cache. On the first
            // call there is no active category and nothing to drop.
            if (_activeCategory != null && _activeCategory.GetManifest().Path != category.GetManifest().Path)
            {
                _lastLoadedCases = null;
            }
            
            _activeCategory = category;

            // Buttons are destroyed before Show, so Show sees an empty list and does not end
            // loading before the new cases arrive.
            Reset();
            Show();

            UserAccessControl accessControl = ServiceLocator.UserAccessService;

            // An empty cached array is never reused, so a category that returned no cases is
            // fetched again each time.
            if (accessControl.Token == _lastToken && _lastLoadedCases != null && _lastLoadedCases.Length > 0 && !_casesDirty)
            {
                OnCasesReceived(_lastLoadedCases.ToList());
                return;
            }

            _casesDirty = false;

            // The token is stored before the request completes, so it becomes the key for the
            // cache that OnCasesReceived fills.
            _lastToken = accessControl.Token;

            DataService dataService = ServiceLocator.GetDataService();
            dataService.GetCaseManifests(category,
                onProgress => { }, OnCaseManifestsReady);
        }

        /// <summary>
        /// Besides showing the view, this resets the universal marker object. It ends loading at
        /// once when buttons are still present, as when the view is shown again without
        /// ShowCasesFor.
        /// </summary>
        public override void Show()
        {
            base.Show();

            _popupPanel.SetActive(false);

            // Scrolling is re-enabled here because a popup may have left it disabled.
            _scrollRect = GetComponent<ScrollRect>();
            _scrollRect.enabled = true;

            _userInterface = GetComponentInParent<UserInterface>();

            ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject().Reset();

            if (_caseButtonInstances.Count > 0)
            {
                OnLoadingFinished();
            }
        }

        private void OnPopupConfirm()
        {
            _popupPanel.SetActive(false);
            // Marks the cache stale so the deleted case is not shown again from _lastLoadedCases.
            _casesDirty = true;

            DataService dataService = ServiceLocator.GetDataService();
            dataService.DeleteCase(_selectedCase);
            // Leaves this list. Because of _casesDirty, the next ShowCasesFor fetches fresh data.
            _userInterface.ReturnToPreviousView();
            _scrollRect.enabled = true;
        }

        private void OnPopupCancel()
        {
            _popupPanel.SetActive(false);
            _scrollRect.enabled = true;
        }

        /// <summary>
        /// With allowDelete true, shows Confirm and Cancel; otherwise shows only OK. Every button
        /// closes through OnPopupConfirm or OnPopupCancel, which re-enable scrolling.
        /// </summary>
        private void ShowPopup(string message, bool allowDelete)
        {
            _popupText.text = message;
            _popupPanel.SetActive(true);

            _popupConfirmButton.gameObject.SetActive(allowDelete);
            _popupCancelButton.gameObject.SetActive(allowDelete);

            _popupOKButton.gameObject.SetActive(!allowDelete);

            // Disable scrolling while popup is visible.
            _scrollRect.enabled = false;
        }

        private void OnCaseManifestsReady(List<CaseManifest> caseManifests)
        {
            // Even with no manifests, the flow finishes with an empty list so that
            // OnLoadingFinished still runs.
            if (caseManifests == null || caseManifests.Count == 0)
            {
                Debug.LogWarning($"No Cases found for category \"{_activeCategory.Name}\"");

                OnCasesReceived(new List<ICase>());
                return;
            }

            UserAccessControl accessControl = ServiceLocator.UserAccessService;
            // Access is checked with the default user token, not the current token. The callback
            // receives manifests whose HasPublicAccess flags OnCaseAccessChecked records.
            accessControl.CheckCaseAccess(caseManifests, OnCaseAccessChecked, accessControl.DefaultUserToken);
        }

        private void OnCaseAccessChecked(List<CaseManifest> caseManifests)
        {
            foreach (CaseManifest caseManifest in caseManifests)
            {
                // Keyed by name, so two cases with the same name share one entry and the later one
                // wins.
                SetCasePermissionType(caseManifest.Name, caseManifest.HasPublicAccess);
            }

            // CaseAccessList received. Get CaseContent
            DataService dataService = ServiceLocator.GetDataService();
            dataService.GetCaseDescriptionContent(caseManifests,
                onProgress => { }, OnCasesReceived);
        }

        /// <summary>
        /// Shared end of both the fetch chain and the cache path. List.Sort uses the default
        /// ordering of ICase.
        /// </summary>
        private void OnCasesReceived(List<ICase> cases)
        {
            cases.Sort();

            // Stored after sorting, so rebuilds from the cache keep the same order.
            _lastLoadedCases = cases.ToArray();

            foreach (ICase dravazaCase in cases)
            {
                // Spawn CaseButton as a child of the ContentTransform
                GameObject caseButtonInstance = Instantiate(_caseButtonPrefab, _contentTransform, false);
                _caseButtonInstances.Add(caseButtonInstance);

                // Assign Case Info to CaseButton
                CaseButton caseButton = caseButtonInstance.GetComponent<CaseButton>();

                // Check the access-level of the current Case.
                bool casePermissionType = GetCasePermissionType(dravazaCase);
                // Writes the recorded flag back into the manifest. A name missing from the map
                // counts as public.
                dravazaCase.GetManifest().HasPublicAccess = casePermissionType;

                // Case Access Granted
                if (dravazaCase.GetManifest().HasAccess)
                {
                    caseButton.SetCase(dravazaCase, OnOpenCase, OnDeleteCase);
                    continue;
                }

                // Case Access Denied
                caseButton.SetCase(dravazaCase, OnOpenAccessDeniedCase, OnDeleteCase);
            }

            OnLoadingFinished();
        }

        /// <summary>
        /// Example: a case whose name was never passed to SetCasePermissionType logs "Not found"
        /// and returns true.
        /// </summary>
        private bool GetCasePermissionType(ICase dravazaCase)
        {
            if (!_casePublicAccess.TryGetValue(dravazaCase.GetManifest().Name, out bool isPublic))
            {
                isPublic = true;
                Debug.Log("Not found: " + dravazaCase.GetManifest().Name);
            }
            return isPublic;
        }

        /// <summary>
        /// Inserts or overwrites the entry, with the same effect as assigning through the indexer.
        /// </summary>
        private void SetCasePermissionType(string caseName, bool value)
        {
            bool found = _casePublicAccess.ContainsKey(caseName);
            if (found)
            {
                _casePublicAccess[caseName] = value;
                return;
            }
            _casePublicAccess.Add(caseName, value);
        }

        /// <summary>
        /// Cached cases get a delete offer and embedded ones get only a notice. A case that is
        /// neither cached nor embedded shows nothing.
        /// </summary>
        private void OnOpenAccessDeniedCase(ICase @case)
        {
            _selectedCase = @case;

            if (_selectedCase.IsCached)
            {
                ShowPopup($"You no longer have access to\n{@case.Name}\nDo you want to delete it from your device?", true);
                return;
            }

            if (_selectedCase.IsEmbedded)
            {
                ShowPopup($"You no longer have access to\n{@case.Name}", false);
            }
        }

        /// <summary>
        /// Only cached cases can be deleted; clicks on other cases are ignored.
        /// </summary>
        private void OnDeleteCase(ICase @case)
        {
            _selectedCase = @case;

            if (_selectedCase.IsCached)
            {
                ShowPopup($"Do you want to delete\n{@case.Name}\nfrom your device?", true);
            }
        }

        /// <summary>
        /// The loading screen stays up until one of the two access callbacks runs.
        /// </summary>
        private void OnOpenCase(ICase @case)
        {
            _selectedCase = @case;

            LoadingScreen.Show();
            ServiceLocator.UserAccessService.CheckCaseAccess(@case.GetManifest(), OnCaseAccessGranted, OnCaseAccessDenied);
        }

        /// <summary>
        /// Only CaseNoAccess keeps the user in this view. It marks the manifest as denied and
        /// rebinds the button, so the next click goes to OnOpenAccessDeniedCase. Every other error
        /// returns the user to the login screen with a message.
        /// </summary>
        private void OnCaseAccessDenied(ErrorMessage errorMessage)
        {
            switch (errorMessage.Type)
            {
                case ErrorMessage.ErrorType.CaseNoAccess:
                    LoadingScreen.Hide();
                    _selectedCase.GetManifest().HasAccess = false;
                    _selectedCase.Button.SetCase(_selectedCase, OnOpenAccessDeniedCase, OnDeleteCase);
                    break;
                case ErrorMessage.ErrorType.TokenExpired:
                    _userInterface.ReturnToLoginScreen(true,"Login expired.\nPlease log in again.");
                    break;
                case ErrorMessage.ErrorType.NoResponse:
                    _userInterface.ReturnToLoginScreen(true,
                        "No response from Access Server. Do you have internet?");
                    break;
                case ErrorMessage.ErrorType.UnknownServerError:
                    _userInterface.ReturnToLoginScreen(true, "Unknown Access Server error." + errorMessage.Error);
                    Debug.LogError("Unknown Access Server error on login." + errorMessage.Error);
                    break;
                case ErrorMessage.ErrorType.UnknownError:
                    _userInterface.ReturnToLoginScreen(true, "Unknown app error." + errorMessage.Error);
                    Debug.LogError("Unknown app error when trying to login." + errorMessage.Error);
                    break;
                default:
                    _userInterface.ReturnToLoginScreen(true,"Unhandled error on UserAccessManifestsError. " +
                                                                       errorMessage.Error);
                    Debug.LogError("Unhandled error on UserAccessManifestsError. " +
                                                     errorMessage.Error);
                    break;
            }
        }

        /// <summary>
        /// Looks for the exploration view anywhere under the scene root, inactive objects included,
        /// and opens the selected case there.
        /// </summary>
        private void OnCaseAccessGranted(List<CaseAccess> caseAccesses)
        {
            LoadingScreen.Hide();

            ExplorationView.ExplorationView explorationView = GetExplorationView();
            explorationView.ShowCase(_selectedCase);
        }

        private ExplorationView.ExplorationView GetExplorationView()
        {
            return transform.root.GetComponentInChildren<ExplorationView.ExplorationView>(true);
        }

        /// <summary>
        /// Destroys every spawned button and empties the list, so the next build starts from zero.
        /// </summary>
        private void Reset()
        {
            foreach (GameObject caseButtonInstance in _caseButtonInstances)
            {
                Destroy(caseButtonInstance);
            }

            _caseButtonInstances.Clear();
        }
    }
}
