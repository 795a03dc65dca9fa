/*
 * Turns Vuforia cloud-recognition and trackable-status events for the universal marker into marker
 * visibility, camera moves and a tracked/lost callback. The first scanning state stops recognition
 * and caches the ObjectTracker, which OnNewSearchResult later uses, so OnStateChanged must run
 * first. Found tweens the marker's Y scale from 0 to 1, which ModelScaler turns into a growing
 * model; lost drops it to zero.
 */
using System;
using WelveRa.DataModel;
using WelveRa.Interaction;
using UnityEngine;
using BelvoTo.Utilities.Animation;
using Vuforia;
using Object = UnityEngine.Object;

namespace WelveRa.Services.MixedReality
{
	public class TrackingHandler : ITrackingHandler, ICloudRecoEventHandler, ITrackableEventHandler
	{
		/// <summary>
		/// A manifest with this path is accepted as a match whatever the active case is.
		/// </summary>
		private const string UNIVERSAL_MARKER_PATH = "DRAVAZA_UNIVERSAL_MARKER";
		private readonly UniversalMarkerObject _universalMarker;
		private Transform _cameraTransform;
		private ObjectTracker _objectTracker;
		private Action<bool> _onTrackingCallback;
		/// <summary>
		/// Ensures recognition is halted only at the first scanning state; later scans are left
		/// running.
		/// </summary>
		private bool _isFirstTimeScan = true;

		private readonly FloatTweener _floatTweener = new FloatTweener();
		private readonly Vector3Tweener _vector3Tweener = new Vector3Tweener();
		private readonly QuaternionTweener _quaternionTweener = new QuaternionTweener();

		public TrackingHandler(UniversalMarkerObject universalMarkerObject)
		{
			_universalMarker = universalMarkerObject;
		}

		public void SetOnTrackingCallback(Action<bool> callback)
		{
			_onTrackingCallback = callback;
		}

		public void ResetOnTrackingCallback()
		{
			_onTrackingCallback = null;
		}

		public void OnTrackingEnabled()
		{
			StopTweeners();

			// Caches the camera here because OnTrackingDisabled tweens this transform, so enabling
			// must come before disabling.
			_cameraTransform = Object.FindObjectOfType<ExplorationCamera>().transform;

			_universalMarker.DisableContext();
			_universalMarker.transform.localScale = Vector3.zero;

			BackgroundHandler.FadeIn();
		}

		public void OnTrackingDisabled()
		{
			Vector3 position;
			Quaternion rotation;
			ExplorationCamera.RequestLastKnownMetrics(out position, out rotation, false);

			// Both tweens last 0.8 seconds. Only the rotation tween has a finish callback, and
			// that callback re-enables model input.
			_vector3Tweener.Start(_cameraTransform.position, position, OnCameraPosProgress, null).WithDuration(0.8f);
			_quaternionTweener.Start(_cameraTransform.rotation, rotation, OnCameraRotProgress, OnFinished)
				.WithDuration(0.8f);

			_universalMarker.transform.localScale = Vector3.one;
			_universalMarker.EnableContext();
			
			BackgroundHandler.FadeAway();
		}

		private static void OnFinished()
		{
			ServiceLocator.GetModelInteraction().EnableInput(true);
		}

		private void OnCameraPosProgress(Vector3 position)
		{
			_cameraTransform.position = position;
		}

		private void OnCameraRotProgress(Quaternion rotation)
		{
			_cameraTransform.rotation = rotation;
		}

		public void Reset()
		{
			StopTweeners();

			ExplorationCamera.ResetTransform();
			_universalMarker.ResetTransform();

			// Reset re-enables input immediately instead of waiting for a tween to finish.
			OnFinished();
		}

		public void OnInitialized()
		{
		}

		public void OnInitError(TargetFinder.InitState initError)
		{
			Debug.LogError(string.Format("{0}.OnInitError: {1}", GetType().Name, initError));
		}

		public void OnUpdateError(TargetFinder.UpdateState updateError)
		{
			Debug.LogError(string.Format("{0}.OnUpdateError: {1}", GetType().Name, updateError));
		}

		public void OnStateChanged(bool scanning)
		{
			if (_isFirstTimeScan && scanning)
			{
				_objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
				// Stops the tracker and target finder on the first scanning state, so recognition
				// stays off until something restarts it.
				_objectTracker.Stop();
				_objectTracker.TargetFinder.Stop();
				_objectTracker.TargetFinder.ClearTrackables(false);
				_universalMarker.UpdateScale();
				_isFirstTimeScan = false;
			}
		}

		public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
		{
			var data = targetSearchResult.MetaData;
			var manifest = JsonUtility.FromJson<CaseManifest>(data);
			if (manifest == null)
			{
				Debug.LogError("[Tracking Handler] Failed to get marker manifest file. Tracking failed.");
				return;
			}

			Debug.Log("[Tracking Handler] Marker found. Path: " + manifest.Path);

			ICase activeCase;
			if (!_universalMarker.RequestCase(out activeCase))
			{
				Debug.LogError("[Tracking Handler] Failed to acquire active case from UniversalMarker. Returning.");
				return;
			}

			// A result is accepted when its manifest path equals the active case's path or the
			// universal marker path. Any other marker is ignored, and the finder keeps searching.
			var matchesActiveCase = manifest.Path == activeCase.GetManifest().Path;
			var hitUniversalMarker = manifest.Path == UNIVERSAL_MARKER_PATH;
			if (matchesActiveCase || hitUniversalMarker)
			{
				Debug.Log("[Tracking Handler] Marker " + (matchesActiveCase ? "matches case" : "is universal marker") +
				          ". Disabling target finder and enabling target tracking.");
				// Attaches the found target to the universal marker's game object. A null
				// behaviour returns early and leaves the finder running.
				var imageTargetBehaviour = _objectTracker.TargetFinder.EnableTracking(targetSearchResult,
					_universalMarker.gameObject);
				if (imageTargetBehaviour == null)
				{
					return;
				}

				_objectTracker.TargetFinder.Stop();
				imageTargetBehaviour.RegisterTrackableEventHandler(this);
				_universalMarker.UpdateScale();
			}
		}

		public void OnTrackableStateChanged(
			TrackableBehaviour.Status previousStatus,
			TrackableBehaviour.Status newStatus)
		{
			// With Vuforia disabled or the camera inactive, every status change counts as lost.
			if (!VuforiaRuntimeUtilities.IsVuforiaEnabled() || !CameraDevice.Instance.IsActive())
			{
				OnTrackingLost();
				return;
			}

			// Lost fires only on a change out of a tracked state: TRACKED to NOT_FOUND reports
			// lost, while NOT_FOUND to NOT_FOUND reports nothing.
			if (IsTracked(newStatus))
			{
				OnTrackingFound();
			}
			else if (IsTracked(previousStatus))
			{
				OnTrackingLost();
			}
		}

		private static bool IsTracked(TrackableBehaviour.Status newStatus)
		{
			return newStatus == TrackableBehaviour.Status.TRACKED ||
			       newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ||
			       newStatus == TrackableBehaviour.Status.DETECTED;
		}

		public void OnTrackingFound()
		{
			if (_onTrackingCallback != null) _onTrackingCallback.Invoke(true);

			// Over 0.8 seconds the marker's Y scale goes from 0 to 1. An enabled ModelScaler
			// multiplies this into the model and keeps it hidden while the value is 0.01 or below.
			_floatTweener.Start(0f, 1f, OnTrackingFoundProgress, null).WithDuration(0.8f);
		}

		private void OnTrackingFoundProgress(float progress)
		{
			_universalMarker.transform.localScale = new Vector3(1f, progress, 1f);
		}

		public void OnTrackingLost()
		{
			if (_onTrackingCallback != null) _onTrackingCallback.Invoke(false);

			StopTweeners();

			// With zero marker scale, an enabled ModelScaler collapses the model.
			_universalMarker.transform.localScale = Vector3.zero;
		}

		private void StopTweeners()
		{
			_floatTweener.Stop();
			_vector3Tweener.Stop();
			_quaternionTweener.Stop();
		}
	}
}
