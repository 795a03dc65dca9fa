/*
 * Does nothing for every mode call and reports no marker, no camera transform and no tracking, so
 * callers must accept null results.
 */
using UnityEngine;

namespace WelveRa.Services.MixedReality
{
	public sealed class NullMixedRealityService : IMixedRealityService
	{
		public UniversalMarkerObject GetUniversalMarkerObject()
		{
			return null;
		}

		public void SetARHandheld(bool useTracking)
		{
		}

		public void SetARViewer(bool useTracking)
		{
		}

		public void SetVRHandheld()
		{
		}

		public void SetVRViewer()
		{
		}

		public void ToggleARVR()
		{
		}

		public Transform GetCameraTransform()
		{
			return null;
		}

		public bool IsTracking()
		{
			return false;
		}
	}
}
