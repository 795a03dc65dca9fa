/*
 * Holds the marker object that carries the active case. It loads the case's main model from an
 * asset bundle, adds its layers and context, and can swap to a separately loaded geo model. It
 * owns the TrackingHandler created in Start and forwards tracking calls to it, so those calls need
 * Start to have run. Model, layer and context calls do nothing useful until the SetCase coroutine
 * has created _activeCaseModel.
 */
using System;
using System.Collections;
using WelveRa.DataModel;
using WelveRa.DataModel.AssetContainers;
using WelveRa.Interaction;
using UnityEngine;
using Vuforia;

namespace WelveRa.Services.MixedReality
{
	/// <summary>
	/// Both components are required because Start registers the tracking handler with each of them.
	/// </summary>
	[RequireComponent(typeof(CloudRecoBehaviour), typeof(ImageTargetBehaviour))]
	public class UniversalMarkerObject : MonoBehaviour, ILayerActivator
	{
		private TrackingHandler _trackingHandler;

		private ICase _activeCase;
		private GameObject _activeCaseModel;
		private GameObject _activeGeoModel;
		private LayerHandler _layerHandler;
		private const float SCALING_RATIO = 1f;
		private Transform _context;
		private ModelScaler _modelScaler;

		private void Start()
		{
			_trackingHandler = new TrackingHandler(this);

			var imageTargetBehaviour = GetComponent<ImageTargetBehaviour>();
			imageTargetBehaviour.RegisterTrackableEventHandler(_trackingHandler);

			var cloudRecoBehaviour = GetComponent<CloudRecoBehaviour>();
			cloudRecoBehaviour.RegisterEventHandler(_trackingHandler);
		}

		public IEnumerator SetCase(ICase @case)
		{
			// Reset destroys the previous model first. The steps below must run in this order,
			// because layers and context look inside the model that InstantiateMainModel creates.
			Reset();
			
			_activeCase = @case;
			
			yield return StartCoroutine(InstantiateMainModel(_activeCase));
			yield return StartCoroutine(PrepareLayers());
			PrepareContext();
		}

		private void PrepareContext()
		{
			var context = _activeCase.Context;
			// When there is no context or its transform ID is empty, no context transform is
			// looked up.
			if (context == null || context.GetTransformID() == string.Empty)
			{
				return;
			}

			var contextID = context.GetTransformID();
			// Transform.Find matches direct children by name, so the ID is tried first under the
			// model root and then under its first child.
			var contextTransform = _activeCaseModel.transform.Find(contextID);
			if (contextTransform == null)
			{
				// NOTE: some models might be nested inside an empty parent object
				contextTransform = _activeCaseModel.transform.GetChild(0).Find(contextID);
			}
			
			if (contextTransform == null)
			{
				Debug.LogError(GetType().Name + " failed to find transform in active model with id: " + contextID);
				return;
			}

			_context = contextTransform;
		}

		public void DisableContext()
		{
			if (_context == null)
			{
				return;
			}
			
			_context.gameObject.SetActive(false);
		}

		public void EnableContext()
		{
			if (_context == null)
			{
				return;
			}
			
			_context.gameObject.SetActive(true);
		}

		private IEnumerator PrepareLayers()
		{
			var layers = _activeCase.Layers;
			if(layers == null)
			{
				yield break;
			}
		
			// LayerHandler is added only when the case has layers.
			_layerHandler = _activeCaseModel.AddComponent<LayerHandler>();
			_layerHandler.SetLayers(layers);
		}

		public void SetLayerActive(bool isActive, ILayer layer)
		{
			if (_activeCaseModel == null)
			{
				return;
			}
			
			_layerHandler.SetLayerActive(isActive, layer);
		}

		private IEnumerator InstantiateMainModel(ICase @case)
		{
			ICaseAssetContainer assetContainer = @case.GetAssetContainer();
			var bundle = assetContainer.GetMainModelBundle();

			// Polls the async load once per frame until it is done.
			var request = bundle.LoadAllAssetsAsync();
			while(!request.isDone)
			{
				yield return null;
			}

			var model = request.asset;

			// The main model is created at the origin without a parent, unlike the geo model,
			// which becomes a child of this marker.
			_activeCaseModel = Instantiate(model, Vector3.zero, Quaternion.identity) as GameObject;
			_modelScaler = _activeCaseModel.AddComponent<ModelScaler>();
			// A case Scale of 4 gives a scaler Scale of 0.25. The scaler starts disabled, so the
			// model keeps its own scale until something enables it.
			_modelScaler.Scale = 1f / _activeCase.Scale;
			_modelScaler.enabled = false;

			ExplorationCamera.SetZoomRange(_activeCase.ZoomRange);

			SetCameraFromModel();
			
			// Unload(false) frees the bundle but keeps the loaded and instantiated objects.
			bundle.Unload(false);
		}

		private IEnumerator InstantiateGeoModel(ICase @case)
		{
			ICaseAssetContainer assetContainer = @case.GetAssetContainer();
			var bundle = assetContainer.GetGeoModelBundle();

			var request = bundle.LoadAllAssetsAsync();
			while (!request.isDone)
			{
				yield return null;
			}

			var model = request.asset;
			
			_activeGeoModel = Instantiate(model, Vector3.zero, Quaternion.identity, transform) as GameObject;
			_activeGeoModel.transform.localScale = Vector3.one;

			SetCameraFromModel();
			
			bundle.Unload(false);
		}

		private void SetCameraFromModel()
		{
			// GameObject.Find searches the scene for an active object named Cam_Pivot. Its first
			// child, or the pivot itself when it has no children, becomes the camera object.
			var pivotObject = GameObject.Find("Cam_Pivot");
			if (pivotObject != null)
			{
				var camObject = pivotObject.transform;
				if (pivotObject.transform.childCount > 0)
				{
					camObject = pivotObject.transform.GetChild(0);
				}

				ExplorationCamera.SetFromModel(pivotObject.transform, camObject);
			}

			UpdateScale();
		}

		public void ShowMainModel()
		{
			if (_activeCaseModel == null)
			{
				return;
			}

			RemoveGeoModel();

			_activeCaseModel.SetActive(true);
		}

		public void HideMainModel()
		{
			if (_activeCaseModel == null)
			{
				return;
			}

			_activeCaseModel.SetActive(false);
		}

		public IEnumerator LoadAndShowGeoModel()
		{
			HideMainModel();

			// The geo model is loaded on first use and only reactivated afterwards, unless
			// RemoveGeoModel has destroyed it in between.
			if (_activeGeoModel == null)
			{
				yield return StartCoroutine(InstantiateGeoModel(_activeCase));
			}
			else
			{
				_activeGeoModel.SetActive(true);
			}
		}

		public void RemoveGeoModel()
		{
			if (_activeGeoModel == null)
			{
				return;
			}

			_activeGeoModel.SetActive(false);
			Destroy(_activeGeoModel);
		}

		public void UpdateScale()
		{
			// SCALING_RATIO is 1, so this sets the marker to unit scale and undoes the zero or
			// partial Y scale that TrackingHandler applies.
			transform.localScale = Vector3.one*SCALING_RATIO;
		}

		public float GetScalingRatio()
		{
			if (_activeCaseModel == null)
			{
				return SCALING_RATIO;
			}

			return SCALING_RATIO;
		}

		public bool RequestCase(out ICase @case)
		{
			@case = _activeCase;
			return _activeCase != null;
		}

		public bool RequestActiveModel(out GameObject activeModel)
		{
			activeModel = _activeCaseModel;
			return _activeCaseModel != null;
		}

		public void SetOnTrackingCallback(Action<bool> callback)
		{
			_trackingHandler.SetOnTrackingCallback(callback);
		}

		public void ResetOnTrackingCallback()
		{
			_trackingHandler.ResetOnTrackingCallback();
		}

		public void OnTrackingEnabled()
		{
			_trackingHandler.OnTrackingEnabled();
		}

		public void OnTrackingDisabled()
		{
			_trackingHandler.OnTrackingDisabled();
		}

		public void ResetTracking()
		{
			_trackingHandler.Reset();
		}

		public void ResetTransform()
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one * SCALING_RATIO;
		}

		public void Reset()
		{
			// Destroy takes effect at the end of the frame. The marker's first child is the geo
			// model when one has been loaded, because that model is parented here.
			if (_activeCaseModel)
			{
				Destroy(_activeCaseModel);
			}

			if (transform.childCount > 0)
			{
				Destroy(transform.GetChild(0).gameObject);
			}
		}
	}
}
