/*
 * Shows a textured sphere and, while matching is on, moves it each frame to the position of the
 * target transform. Initialize must run before matching starts, because Update reads the target
 * without a null check.
 */
using System;
using UnityEngine;

namespace WelveRa.Services.MixedReality
{
	public class EquirectangularViewSphere : MonoBehaviour
	{
		private Transform _positionTarget;
		private bool _isMatchingPosition;

		public void Initialize(Transform positionTarget)
		{
			_positionTarget = positionTarget;

			gameObject.name = GetType().Name;
		}

		public void SetNewImageAndMatchPosition(Texture2D texture2D)
		{
			gameObject.SetActive(true);

			var thisRenderer = GetComponent<Renderer>();
			thisRenderer.material.mainTexture = texture2D;

			_isMatchingPosition = true;
		}

		public void StopMatchingPositionAndHide()
		{
			_isMatchingPosition = false;

			gameObject.SetActive(false);
		}

		private void Update()
		{
			if (!_isMatchingPosition)
			{
				return;
			}

			if (_positionTarget.position.Equals(transform.position))
			{
				return;
			}

			transform.position = _positionTarget.position;
		}
	}
}
