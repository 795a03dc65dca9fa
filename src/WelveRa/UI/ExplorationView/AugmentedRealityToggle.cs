/*
 * Toggle that switches the exploration view into camera-based augmented reality. Turning it on
 * disables model input, hides the element buttons, starts marker tracking and the Vuforia camera,
 * and enables the ModelScaler on the active model. Turning it off reverses these steps.
 * Dependencies are resolved in Awake from the ServiceLocator and the scene root.
 */
using WelveRa.Interaction;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace WelveRa.UI.ExplorationView
{
    internal sealed class AugmentedRealityToggle : MenuElement
    {
        /// <summary>
        /// Element buttons, hidden while AR is on and shown again when it is turned off.
        /// </summary>
        [SerializeField] private MenuElement _elementButtonHandler;
        
        private IModelInteraction _modelInteraction;
        private IMixedRealityService _mixedRealityService;
        private UniversalMarkerObject _universalMarkerObject;
        private ExplorationView _explorationView;

        private void Awake()
        {
            // The null checks keep any value already assigned; otherwise the service locator
            // supplies it.
            if (_modelInteraction == null)
            {
                _modelInteraction = ServiceLocator.GetModelInteraction();
            }

            if (_mixedRealityService == null)
            {
                _mixedRealityService = ServiceLocator.GetMixedRealityService();
            }

            if (_universalMarkerObject == null)
            {
                _universalMarkerObject = _mixedRealityService.GetUniversalMarkerObject();
            }

            if (_explorationView == null)
            {
                // Searched under the scene root with inactive objects included, since the
                // exploration view may not be active yet.
                _explorationView = transform.root.GetComponentInChildren<ExplorationView>(true);
            }
            
            Toggle toggle = GetComponentInChildren<Toggle>(true);
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        public override void Hide()
        {
            Toggle toggle = GetComponentInChildren<Toggle>(true);
            // Turning the toggle off through isOn fires OnToggleValueChanged, so AR is torn down
            // before this element hides. A toggle that is already off is left alone.
            if (toggle.isOn)
            {
                toggle.isOn = false;
            }

            base.Hide();
        }

        private void OnToggleValueChanged(bool isOn)
        {
            if (isOn)
            {
                EnableAugmentedReality();
                return;
            }
            DisableAugmentedReality();
        }
        
        private void EnableAugmentedReality()
        {
            _modelInteraction.EnableInput(false);

            _elementButtonHandler.Hide();

            _universalMarkerObject.OnTrackingEnabled();
            _mixedRealityService.SetARHandheld(true);

            _explorationView.OnARActivated();
            CameraDevice.Instance.Start();

            
            // Applies only when a model is active. DisableAugmentedReality turns the scaler off
            // again.
            if (ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject().RequestActiveModel(out GameObject model))
            {
                model.GetComponent<ModelScaler>().enabled = true;
            }
            
        }

        private void DisableAugmentedReality()
        {
            _elementButtonHandler.Show();
            _mixedRealityService.SetARHandheld(false);

            // The camera is stopped before tracking is disabled and before the exploration view is
            // told that AR has ended.
            CameraDevice.Instance.Stop();
            
            if (ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject().RequestActiveModel(out GameObject model))
            {
                model.GetComponent<ModelScaler>().enabled = false;
            }

            _universalMarkerObject.OnTrackingDisabled();
            
            _explorationView.OnARDeactivated();
        }
    }
}
