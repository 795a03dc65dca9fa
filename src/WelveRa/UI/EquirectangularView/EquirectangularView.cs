/*
 * Shows an equirectangular 360-degree image on a sphere placed at the camera. While open, it
 * switches the mixed reality service to VR handheld mode and hides the top bar. The sphere is
 * created on first use and reused for later images, and HideView reverses the settings made in
 * Show.
 */
using JetBrains.Annotations;
using WelveRa.DataModel.CaseElements;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using UnityEngine;

namespace WelveRa.UI.EquirectangularView
{
    internal class EquirectangularView : MenuView
    {
        [SerializeField] [CanBeNull] private GameObject _equirectangularViewSpherePrefab;

        private EquirectangularViewSphere _equirectangularViewSphere;

        protected override void HideView()
        {
            if (_equirectangularViewSphere != null)
            {
                _equirectangularViewSphere.StopMatchingPositionAndHide();
            }

            // A vSyncCount of 2 waits for every second vertical blank, halving the frame-rate cap
            // that Show set with 1.
            QualitySettings.vSyncCount = 2;

            ShowTopBar();
            IMixedRealityService service = ServiceLocator.GetMixedRealityService();
            service.SetARHandheld(false);
        }

        public override void Show()
        {
            base.Show();
            // Syncs to every vertical blank while the sphere is shown; HideView sets it back to 2.
            QualitySettings.vSyncCount = 1;
            ServiceLocator.GetMixedRealityService().SetVRHandheld();
            HideTopBar();
        }

        public void ShowElement([NotNull]EquirectangularElement equirectangularElement)
        {
            Show();

            // Created once; later calls only swap the image.
            if (_equirectangularViewSphere == null)
            {
                CreateSphere();
            }

            Texture2D image = equirectangularElement.GetEquirectangularImage();
            _equirectangularViewSphere.SetNewImageAndMatchPosition(image);
            OnLoadingFinished();
        }

        private void CreateSphere()
        {
            IMixedRealityService service = ServiceLocator.GetMixedRealityService();
            Transform cameraTransform = service.GetCameraTransform();
            // Spawned at the camera's position with no rotation, then tied to the camera through
            // Initialize.
            GameObject equirectangularViewSphereInstance = Instantiate(_equirectangularViewSpherePrefab,
                cameraTransform.position,
                Quaternion.identity);
            _equirectangularViewSphere = equirectangularViewSphereInstance.GetComponent<EquirectangularViewSphere>();
            _equirectangularViewSphere.Initialize(cameraTransform);
        }
    }
}
