/*
 * Runs the main view of a case: the model on the universal marker with element buttons, layer
 * toggles, a geo-position button, AR tracking hints and multiuser networking. ShowCase resets the
 * previous case, shows the view, fills the geo and layer menus and asks the data service for the
 * case's assets. Once they arrive, LoadCaseContent sets the case on the marker object, spawns the
 * element buttons and starts network listening. HideView stops listening and releases marker
 * tracking, and _wasHidden lets a later Show without a new case restart listening at once.
 */
using System;
using System.Collections;
using WelveRa.DataModel;
using WelveRa.Interaction;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using WelveRa.Services.Multiuser;
using WelveRa.UI.GeoPositionView;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace WelveRa.UI.ExplorationView
{
    internal sealed class ExplorationView : MenuView
    {
        [Header("UI - Buttons")] 
        [SerializeField] private MenuElement _geoPositionButton;
        [SerializeField] private LayerSelection _layerSelection;
        [SerializeField] private MenuElement _augmentedRealityToggle;

        [Header("Handlers")]
        [SerializeField]
        private ElementButtonHandler _elementButtonHandler;
        
        [Header("Prompts")]
        [SerializeField]
        private MarkerEmailPrompt _markerEmailPrompt;

        [Header("View - Elements")]
        [SerializeField]
        private GeoPositionView.GeoPositionView _geoPositionView;
        
        [SerializeField]
        private Text _trackingHintText;
        
        [SerializeField]
        private MenuElement _sendARMarkerButton;
        
        [Header("Multiuser Avatar")]
        [SerializeField]
        private GameObject _avatarPrefab;
        
        private ICase _activeCase;
        private IModelInteraction _modelInteraction;
        private INetworkService _networkService;
        private UniversalMarkerObject _universalMarkerObject;
        /// <summary>
        /// True after HideView, false after ShowCase; tells Show whether to restart networking
        /// itself or leave that to LoadCaseContent.
        /// </summary>
        private bool _wasHidden;

        private UniversalMarkerObject UniversalMarkerObject
        {
            get
            {
                // Fetched once from the mixed reality service and then cached.
                if (_universalMarkerObject == null)
                {
                    _universalMarkerObject = ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject();
                }

                return _universalMarkerObject;
            }
        }

        protected override void HideView()
        {
            _wasHidden = true;

            // The network service is only obtained in Show, so a hide before any show skips this.
            if (_networkService != null)
            {
                _networkService.StopListening();
            }

            _augmentedRealityToggle.Hide();
            _elementButtonHandler.Hide();

            // Tracking is reset and the callback cleared so OnARTrackingChanged no longer toggles
            // the hint while this view is hidden.
            UniversalMarkerObject.ResetTracking();
            UniversalMarkerObject.HideMainModel();
            UniversalMarkerObject.ResetOnTrackingCallback();
        }

        public override void Show()
        {
            base.Show();
            
            // Limits the exploration camera's vertical angle to between MIN_VERTICAL_ANGLE and
            // MAX_VERTICAL_ANGLE (5 and 75).
            ExplorationCamera.SetAngleRestrictions(MIN_VERTICAL_ANGLE, MAX_VERTICAL_ANGLE);
            
            if (_modelInteraction == null)
            {
                _modelInteraction = ServiceLocator.GetModelInteraction();
            }

            // Dragging the model is turned off on every show.
            _modelInteraction.SetDragMoveEnabled(false);

            ExplorationCamera.ResetTransform();

            // The view starts in non-AR mode: handheld AR is switched off and the Vuforia camera
            // is stopped, matching the OnARDeactivated call below.
            ServiceLocator.GetMixedRealityService().SetARHandheld(false);
            Vuforia.CameraDevice.Instance.Stop();

            UniversalMarkerObject.SetOnTrackingCallback(OnARTrackingChanged);
            UniversalMarkerObject.ShowMainModel();
            _augmentedRealityToggle.Show();
            // The parameterless Show only repositions and rescales the existing buttons; new
            // buttons come from LoadCaseContent.
            _elementButtonHandler.Show();

            _sendARMarkerButton.Hide();
            OnARDeactivated();
            
            _networkService = ServiceLocator.GetNetworkService();

            // Returning to a hidden view restarts listening here; after ShowCase this is false and
            // LoadCaseContent starts listening once the assets are loaded.
            if (_wasHidden)
            {
                _networkService.StartListening(_activeCase.Name, _avatarPrefab);

                OnLoadingFinished();
            }
        }

        private void OnARTrackingChanged(bool trackingFound)
        {
            SetMarkerHintVisible(!trackingFound);
        }

        protected override string GetTopbarTitle()
        {
            // Needs _activeCase, so a case must be set before this is read.
            return _activeCase.Name;
        }

        public void ShowCase(ICase dravazaCase)
        {
            _wasHidden = false;

            // Must run before _activeCase is replaced so the old case's asset bundles are
            // unloaded.
            Reset();

            _activeCase = dravazaCase;

            // Show runs before the asset request, so the view appears while the case content is
            // still loading.
            Show();

            InitialiseGeoMenu(_activeCase);
            InitialiseLayersMenu(_activeCase.Layers);

            var dataService = ServiceLocator.GetDataService();
            // The first callback is given an empty handler; OnCaseDataReady continues loading once
            // the content is available.
            dataService.GetCaseAssetContent(_activeCase, _ => { }, OnCaseDataReady);
        }

        private void OnCaseDataReady()
        {
            StartCoroutine(LoadCaseContent());
        }

        private void InitialiseLayersMenu(ILayer[] layers)
        {
            // Each layer toggle calls UniversalMarkerObject.SetLayerActive with its on state and
            // its layer.
            _layerSelection.SetLayers(layers, UniversalMarkerObject.SetLayerActive);
        }

        private void InitialiseGeoMenu(ICase activeCase)
        {
            // The geo button is shown only when the case supports geopositioning.
            _geoPositionButton.Show(activeCase.IsGeopositionalCapable);
        }

        private IEnumerator LoadCaseContent()
        {
            // Waits for the marker object's SetCase coroutine to finish, so buttons are spawned
            // only after the case is set on the marker.
            yield return StartCoroutine(UniversalMarkerObject.SetCase(_activeCase));
            _elementButtonHandler.Show(_activeCase, _activeCase.GetAssetContainer());
            
            _networkService.StartListening(_activeCase.Name, _avatarPrefab);
            OnLoadingFinished();
        }

        public void ActivateGeoPositionView()
        {
            _geoPositionView.ShowGeoView(_activeCase);
        }

        public void OnARActivated()
        {
            // The hint stays visible until the tracking callback reports the marker found.
            SetMarkerHintVisible(true);
            _sendARMarkerButton.Show();
        }

        public void OnARDeactivated()
        {
            SetMarkerHintVisible(false);
            _sendARMarkerButton.Hide();
        }

        public void ShowARMarkerSendPopup()
        {
            _markerEmailPrompt.ShowMarkerPromptFor(_activeCase.GetManifest());
        }

        private void SetMarkerHintVisible(bool visible)
        {
            if (visible)
            {
                _trackingHintText.gameObject.SetActive(true);
            }
            else
            {
                _trackingHintText.gameObject.SetActive(false);
            }
        }

        private void Reset()
        {
            if (_activeCase != null)
            {
                // _activeCase is null on the first ShowCase, so nothing is unloaded then.
                _activeCase.GetAssetContainer().UnloadAssetBundles();
            }

            _activeCase = null;
            _markerEmailPrompt.Hide();
        }

        private void Update()
        {
            if (_modelInteraction != null)
            {
                // Drives model input each frame once Show has fetched the interaction object.
                _modelInteraction.InputUpdate();
            }
        }

        private static float MIN_VERTICAL_ANGLE = 5.0f;
        private static float MAX_VERTICAL_ANGLE = 75.0f;
    }
}
