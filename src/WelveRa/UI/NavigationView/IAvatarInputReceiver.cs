using UnityEngine;

namespace WelveRa.UI.NavigationView
{
    /// <summary>
    /// Defines an interface for an input receiver for the avatar.
    /// </summary>
    public interface IAvatarInputReceiver
    {
        /// <summary>
        /// Updates the position of the camera.
        /// </summary>
        /// <param name="translation">The translation of the cameras position in meters.</param>
        void UpdatePosition(Vector3 translation);

        /// <summary>
        /// Updates the rotation of the camera.
        /// </summary>
        /// <param name="rotation">The quaternion rotation of the camera.</param>
        void UpdateRotation(Quaternion rotation);
    }
}
