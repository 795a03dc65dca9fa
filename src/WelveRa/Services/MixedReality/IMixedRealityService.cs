using UnityEngine;

namespace WelveRa.Services.MixedReality
{
	/// <summary>
	/// Defines an interface for a service capable of handling Mixed reality tasks.
	/// </summary>
	public interface IMixedRealityService
	{
		/// <summary>
		/// Gets the camera transform.
		/// </summary>
		/// <returns>The camera transform.</returns>
		Transform GetCameraTransform();

		/// <summary>
		/// Gets a value indicating whether mixed reality is tracking or not.
		/// </summary>
		/// <returns><c>true</c> if mixed reality is tracking; otherwise, <c>false</c>.</returns>
		bool IsTracking();

		/// <summary>
		/// Gets the universal marker object.
		/// </summary>
		/// <returns>The universal marker object.</returns>
		UniversalMarkerObject GetUniversalMarkerObject();

		/// <summary>
		/// Sets the AR view to be used for AR handheld mode.
		/// </summary>
		/// <param name="useTracking">Indication whether or not to use tracking.</param>
		void SetARHandheld(bool useTracking);

		/// <summary>
		/// Configures service for AR viewer mode.
		/// </summary>
		/// <param name="useTracking">Indication whether or not to use tracking.</param>
		void SetARViewer(bool useTracking);

		/// <summary>
		/// Sets the virtual reality view to be used for VR handheld mode.
		/// </summary>
		void SetVRHandheld();

		/// <summary>
		/// Sets the virtual reality view to be used for VR viewer mode.
		/// </summary>
		void SetVRViewer();

		/// <summary>
		/// Toggles the view between AR or VR mode.
		/// </summary>
		void ToggleARVR();
	}
}
