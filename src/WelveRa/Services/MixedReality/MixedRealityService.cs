/*
 * Switches Vuforia between handheld and viewer presentation in AR or VR, and starts or stops cloud
 * recognition for AR. Tracking is stopped as soon as Vuforia starts, and only SetARHandheld or
 * SetARViewer with true turns it back on. _isTracking mirrors that choice, and _viewMode keeps the
 * last mode set, so that ToggleARVR can carry both over to the counterpart mode.
 */
using System;
using UnityEngine;
using Vuforia;

namespace WelveRa.Services.MixedReality
{
	public sealed class MixedRealityService : IMixedRealityService
	{
		private readonly UniversalMarkerObject _universalMarkerObject;

		private readonly MixedRealityController _mixedRealityController;

		private MixedRealityController.Mode _viewMode;

		private bool _isTracking;

		public MixedRealityService()
		{
			// FindObjectOfType returns null when the scene has no UniversalMarkerObject, and
			// GetUniversalMarkerObject then hands out that null.
			_universalMarkerObject = UnityEngine.Object.FindObjectOfType<UniversalMarkerObject>();
			_mixedRealityController = MixedRealityController.Instance;

			VuforiaARController.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
		}

		private void OnVuforiaStarted()
		{
			DisableTracking();
		}

		public UniversalMarkerObject GetUniversalMarkerObject()
		{
			return _universalMarkerObject;
		}

		public Transform GetCameraTransform()
		{
			return VuforiaManager.Instance.ARCameraTransform;
		}

		public bool IsTracking()
		{
			return _isTracking;
		}

		private void EnableTracking()
		{
			// In the editor with no webcam in use, the tracker calls are skipped and only the flag
			// changes, so IsTracking still reports the requested state.
			if (Application.isEditor && !VuforiaRuntimeUtilities.IsWebCamUsed())
			{
				_isTracking = true;

				return;
			}

			var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			objectTracker.Start();
			var targetFinder = objectTracker.TargetFinder;
			targetFinder.StartRecognition();

			_isTracking = true;
		}

		private void DisableTracking()
		{
			if (Application.isEditor && !VuforiaRuntimeUtilities.IsWebCamUsed())
			{
				_isTracking = false;

				return;
			}

			// Stops both the tracker and the cloud target finder, and clears the trackables
			// already enabled from search results.
			var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			objectTracker.Stop();
			var targetFinder = objectTracker.TargetFinder;
			targetFinder.Stop();
			targetFinder.ClearTrackables(false);

			_isTracking = false;
		}

		public void SetARHandheld(bool useTracking)
		{
			if (useTracking)
			{
				EnableTracking();
			}
			else
			{
				DisableTracking();
			}

			_viewMode = MixedRealityController.Mode.HANDHELD_AR;
			_mixedRealityController.SetMode(_viewMode);
			// AR modes center the world on a specific target, so the marker rather than the camera
			// fixes the coordinate origin.
			VuforiaManager.Instance.WorldCenterMode = VuforiaARController.WorldCenterMode.SPECIFIC_TARGET;
		}

		public void SetARViewer(bool useTracking)
		{
			if (useTracking)
			{
				EnableTracking();
			}
			else
			{
				DisableTracking();
			}

			_viewMode = MixedRealityController.Mode.VIEWER_AR;
			_mixedRealityController.SetMode(_viewMode);
			VuforiaManager.Instance.WorldCenterMode = VuforiaARController.WorldCenterMode.SPECIFIC_TARGET;
		}

		public void SetVRHandheld()
		{
			IViewerParameters viewerParameters;
			// When no Generic Cardboard viewer is found, the mode still changes, using whatever
			// viewer parameters were set before.
			if (RequestCardboardParameters(out viewerParameters))
			{
				_mixedRealityController.SetViewerParameters(viewerParameters);
			}

			_viewMode = MixedRealityController.Mode.HANDHELD_VR;
			_mixedRealityController.SetMode(_viewMode);
		}

		public void SetVRViewer()
		{
			IViewerParameters viewerParameters;
			if (RequestCardboardParameters(out viewerParameters))
			{
				_mixedRealityController.SetViewerParameters(viewerParameters);
			}

			_viewMode = MixedRealityController.Mode.VIEWER_VR;
			_mixedRealityController.SetMode(_viewMode);
		}

		/// <summary>
		/// Returns the first viewer whose name is exactly "Generic Cardboard"; a null viewer list
		/// or no match gives false and a null out value.
		/// </summary>
		private static bool RequestCardboardParameters(out IViewerParameters viewerParameters)
		{
			var viewerParamsList = Device.Instance.GetViewerList();
			if (viewerParamsList != null)
			{
				var viewerParameterList = viewerParamsList.GetAllViewers();
				foreach (var viewerParams in viewerParameterList)
				{
					if (viewerParams.GetName().Equals("Generic Cardboard"))
					{
						viewerParameters = viewerParams;
						return true;
					}
				}
			}

			viewerParameters = null;
			return false;
		}

		public void ToggleARVR()
		{
			// Swaps handheld and viewer while keeping AR or VR, and AR swaps reuse the current
			// tracking flag: HANDHELD_AR with tracking on becomes VIEWER_AR with tracking on. Both
			// device-tracker modes map to the plain AR counterpart, so toggling twice from
			// HANDHELD_AR_DEVICETRACKER ends in HANDHELD_AR. Any other mode value throws.
			switch (_viewMode)
			{
				case MixedRealityController.Mode.HANDHELD_AR:
					SetARViewer(_isTracking);
					break;
				case MixedRealityController.Mode.HANDHELD_AR_DEVICETRACKER:
					SetARViewer(_isTracking);
					break;
				case MixedRealityController.Mode.HANDHELD_VR:
					SetVRViewer();
					break;
				case MixedRealityController.Mode.VIEWER_AR:
					SetARHandheld(_isTracking);
					break;
				case MixedRealityController.Mode.VIEWER_AR_DEVICETRACKER:
					SetARHandheld(_isTracking);
					break;
				case MixedRealityController.Mode.VIEWER_VR:
					SetVRHandheld();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
