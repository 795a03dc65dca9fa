using WelveRa.Services;
using WelveRa.UI.NavigationView;
using UnityEngine;
using BelvoTo.UI;

namespace WelveRa.Interaction
{
    /// <summary>
    /// First-person navigation: the avatar looks where the camera looks, and a touch held anywhere
    /// outside the UI walks it forward.
    /// </summary>
    public sealed class TouchNavigationController : INavigationController
    {
        private readonly IAvatarInputReceiver _receiver;
        private readonly Transform _cameraTransform;

        public TouchNavigationController(IAvatarInputReceiver receiver)
        {
            _receiver = receiver;
            _cameraTransform = ServiceLocator.GetMixedRealityService().GetCameraTransform();
        }

        public void UpdateRotation()
        {
            _receiver.UpdateRotation(_cameraTransform.rotation);
        }

        public void UpdatePosition()
        {
            if (Input.touchCount == 0 || UIUtilities.DidPressHitUI())
            {
                return;
            }

            _receiver.UpdatePosition(Vector3.forward);
        }
    }
}
