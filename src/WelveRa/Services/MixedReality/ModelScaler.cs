/*
 * Sets the model's scale every frame from Scale and the marker's Y scale, and restores the scale
 * recorded at enable when disabled.
 */
using System;
using UnityEngine;

namespace WelveRa.Services.MixedReality
{
	public class ModelScaler : MonoBehaviour
	{
		private Transform _marker;

		[Range(1f, 300f)]
		public float Scale = 1f;
		private Vector3 _previousScale = Vector3.one;

		private void OnEnable()
		{
			_previousScale = transform.localScale;
			_marker = ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject().transform;
		}

		private void Update()
		{
			var markerY = _marker.localScale.y;
			var newScale = new Vector3(Scale, Scale * markerY, Scale);

			// Example: Scale 0.25 with a marker Y of 0.5 gives (0.25, 0.125, 0.25). A marker Y of
			// magnitude 0.01 or less hides the model with zero scale.
			if (Math.Abs(markerY) > 0.01f)
			{
				transform.localScale = newScale;
			}
			else
			{
				transform.localScale = Vector3.zero;
			}
		}
		
		private void OnDisable()
		{
			transform.localScale = _previousScale;
		}
	}
}
