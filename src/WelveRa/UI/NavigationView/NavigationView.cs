/*
 * Runs the first-person walk-through of a case. ShowNavigationView switches the mixed-reality
 * service to VR handheld, turns the camera to the navigation element, shows the main model, joins
 * the multi-user session named after the case and places the local avatar at the element. Posters
 * for the info elements are spawned on the active model when there is one. HideView removes the
 * posters and leaves the session, and the pointer toggle reaches the avatar only through the
 * callback the network service fills in.
 */
using System;
using WelveRa.DataModel;
using WelveRa.DataModel.CaseElements;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using WelveRa.Services.Multiuser;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.NavigationView
{
    /// <summary>
    /// First-person walk-through of the case model in VR handheld mode. The user is the local avatar
    /// of the case's multi-user session, placed at a navigation element; the camera follows it.
    /// </summary>
    internal sealed class NavigationView : MenuView
    {
        [SerializeField] private GameObject _avatarPrefab;
        [SerializeField] private InfoElementPosterHandler _infoElementPosterHandler;
        [SerializeField] private Toggle _pointerToggle;

        private INetworkService _networkService;
        /// <summary>
        /// Filled in by AddLocalAvatar through ref; null until then.
        /// </summary>
        private Action<bool> _onPointerChanged;

        private void Awake()
        {
            _pointerToggle.onValueChanged.AddListener(OnPointerToggled);
        }

        public void ShowNavigationView(ICase activeCase, NavigationElement element)
        {
            Show();

            IMixedRealityService mixedRealityService = ServiceLocator.GetMixedRealityService();
            mixedRealityService.SetVRHandheld();
            mixedRealityService.GetCameraTransform().rotation = element.GetRotation();

            UniversalMarkerObject universalMarkerObject = mixedRealityService.GetUniversalMarkerObject();
            universalMarkerObject.ShowMainModel();

            // Cleared before the toggle reset, so any value change it fires finds no callback and
            // cannot reach the previous session's avatar.
            _onPointerChanged = null;
            _pointerToggle.isOn = false;

            _networkService = ServiceLocator.GetNetworkService();
            // The session is keyed by the case name, so users share a session only when they open
            // a case with the same name.
            _networkService.StartListening(activeCase.Name, _avatarPrefab);
            _networkService.AddLocalAvatar(_avatarPrefab, element.GetPosition(), element.GetRotation(),
                ServiceLocator.UserAccessService.Username, ref _onPointerChanged);

            GameObject model;
            CaseElementContainer caseElements = activeCase.GetAssetContainer().GetCaseElements();
            // Posters need both element data and an active model to attach to; otherwise the view
            // opens without them.
            if (caseElements != null && universalMarkerObject.RequestActiveModel(out model))
            {
                _infoElementPosterHandler.SpawnPosters(caseElements.InfoElements, model);
            }

            OnLoadingFinished();
        }

        protected override void HideView()
        {
            base.HideView();

            // Teardown runs after the base class has hidden the view: posters first, then a
            // disconnect broadcast, then the listener is stopped.
            _infoElementPosterHandler.Hide();
            _networkService.BroadcastDisconnect();
            _networkService.StopListening();
        }

        private void OnPointerToggled(bool isOn)
        {
            // The toggle can change before an avatar has supplied its callback, which this check
            // covers.
            if (_onPointerChanged != null)
            {
                _onPointerChanged(isOn);
            }
        }
    }
}
