/*
 * Wraps another IMixedRealityService and logs each call to the Unity console before forwarding it
 * unchanged; IsTracking is the one call forwarded without a log line. The constructor and every
 * mode-changing call (the four Set methods and ToggleARVR) then run OnModeChanged. That method
 * dumps the resulting Vuforia device mode, viewer state, tracker activity and world-center
 * settings, so each dump shows the state after the inner service has acted.
 */
using UnityEngine;
using Vuforia;

namespace WelveRa.Services.MixedReality
{
	public sealed class DebugMixedRealityService : IMixedRealityService
	{
		private readonly IMixedRealityService _service;

		public DebugMixedRealityService(IMixedRealityService service)
		{
			Debug.Log("New " + GetType().Name + "(" + service.GetType().Name + ")");

			_service = service;

			// Logs the starting Vuforia state once, so later mode-change dumps have a baseline to
			// compare against.
			OnModeChanged();
		}

		public Transform GetCameraTransform()
		{
			Debug.Log(GetType().Name + ".GetCameraTransform()");

			return _service.GetCameraTransform();
		}

		public UniversalMarkerObject GetUniversalMarkerObject()
		{
			Debug.Log(GetType().Name + ".GetUniversalMarkerObject()");

			return _service.GetUniversalMarkerObject();
		}

		public void SetARHandheld(bool useTracking)
		{
			Debug.Log(GetType().Name + ".SetARHandheld(" + useTracking + ")");

			_service.SetARHandheld(useTracking);

			// Runs after forwarding so the dump reflects the inner service's change rather than
			// the state before it.
			OnModeChanged();
		}

		public void SetARViewer(bool useTracking)
		{
			Debug.Log(GetType().Name + ".SetARViewer(" + useTracking + ")");

			_service.SetARViewer(useTracking);

			OnModeChanged();
		}

		public void SetVRHandheld()
		{
			Debug.Log(GetType().Name + ".SetVRHandheld()");

			_service.SetVRHandheld();

			OnModeChanged();
		}

		public void SetVRViewer()
		{
			Debug.Log(GetType().Name + ".SetVRViewer()");

			_service.SetVRViewer();

			OnModeChanged();
		}

		public void ToggleARVR()
		{
			Debug.Log(GetType().Name + ".ToggleARVR()");

			_service.ToggleARVR();

			OnModeChanged();
		}

		/// <summary>
		/// Reads the Vuforia singletons directly instead of going through _service, so it reports
		/// the real device state. A null tracker is logged as NULL, and a null selected viewer is
		/// skipped rather than dereferenced.
		/// </summary>
		private void OnModeChanged()
		{
			var mode = Device.Instance.GetMode();
			Debug.Log(GetType().Name + ".OnModeChanged(). Mode: " + mode);

			var viewerActive = Device.Instance.IsViewerActive();
			Debug.Log(GetType().Name + ".OnModeChanged(). IsViewerActive: " + viewerActive);

			var selectedViewer = Device.Instance.GetSelectedViewer();
			if (selectedViewer != null)
			{
				Debug.Log(GetType().Name + ".OnModeChanged(). Selected Viewer: " + selectedViewer.GetName());
			}

			var deviceTracker = TrackerManager.Instance.GetTracker<DeviceTracker>();
			if (deviceTracker == null)
			{
				Debug.Log(GetType().Name + ".OnModeChanged(). deviceTracker is NULL");
			}
			else
			{
				Debug.Log(GetType().Name + ".OnModeChanged(). deviceTracker.IsActive: " + deviceTracker.IsActive);
			}

			var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			if (objectTracker == null)
			{
				Debug.Log(GetType().Name + ".OnModeChanged(). objectTracker is NULL");
			}
			else
			{
				Debug.Log(GetType().Name + ".OnModeChanged(). objectTracker.IsActive: " + objectTracker.IsActive);
			}

			Debug.Log(GetType().Name + ".OnModeChanged(). WorldCenterMode: " + VuforiaManager.Instance.WorldCenterMode);
			Debug.Log(GetType().Name + ".OnModeChanged(). WorldCenter: " + VuforiaManager.Instance.WorldCenter);
		}

		public bool IsTracking()
		{
			return _service.IsTracking();
		}
	}
}
