/*
 * Orbits, pans and zooms one camera around the world origin, keeping all of its state in static
 * fields so input handlers can call it without a reference. Awake must run first to capture the
 * transform and the start pose. SetZoomRange must run before SetZoomTarget or GetZoomScale, which
 * read the range without a null check. Rotation and panning move the transform directly. Every
 * change then goes through RecordPosition and RecordRotation, so _activePosition and
 * _activeRotation mirror the last pose for ResetTransform and RequestLastKnownMetrics. Zoom keeps
 * a target distance and places the camera along its current direction from the origin.
 */
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.Events;
using BelvoTo.UI;

namespace WelveRa.Interaction
{
    internal sealed class ExplorationCamera : MonoBehaviour
    {
        /// <summary>
        /// Limits are in degrees and are compared with the transform's eulerAngles.x in
        /// UpdateRotation.
        /// </summary>
        public static void SetAngleRestrictions(float min, float max)
        {
            _minVerticalAngle = min;
            _maxVerticalAngle = max;
        }

        public static void SetZoomRange(Range zoomRange)
        {
            // A multiplier of 1 leaves the range as given, so this only copies it. The target then
            // starts at the far end.
            const float zoomRangeMultiplier = 1;
            _zoomRange = new Range(zoomRange.Min * zoomRangeMultiplier, zoomRange.Max * zoomRangeMultiplier);
            _targetDistance = _zoomRange.Max;

            // A zero delta only clamps the target and moves the camera to it. The call returns
            // without moving anything when DidPressHitUI reports a UI press.
            UpdateZoom(0, false);
        }

        private static readonly Vector3 MarkerPosition = Vector3.zero;

        private static float _minVerticalAngle = 5f;
        private static float _maxVerticalAngle = 75f;

        /// <summary>
        /// Set by Awake and shared by every static method, so only one instance's transform is
        /// driven.
        /// </summary>
        private static Transform _cameraTransform;

        /// <summary>
        /// Captured in Awake after LookAt, so the start rotation faces the origin. ResetToOrigin
        /// restores this pose.
        /// </summary>
        private static Vector3 _startPosition;
        private static Quaternion _startRotation;

        private static Vector3 _activePosition;
        private static Quaternion _activeRotation;

        private static Range _zoomRange;
        private static float _targetDistance; //the targeted world distance from the camera to the origo of the scene.

        public void Awake()
        {
            _cameraTransform = transform;
            _cameraTransform.LookAt(MarkerPosition);

            _startPosition = _cameraTransform.position;
            _startRotation = _cameraTransform.rotation;

            _activePosition = _cameraTransform.position;
            _activeRotation = _cameraTransform.rotation;
        }

        public static void ResetTransform()
        {
            SetPosition(_activePosition);
            SetRotation(_activeRotation);
        }

        public static void RequestLastKnownMetrics(out Vector3 position, out Quaternion rotation, bool debug = false)
        {
            position = _activePosition;
            rotation = _activeRotation;

            if (debug)
            {
                Debug.Log("RequestLastKnownMetrics - Position: " + position + ", rotation: " + rotation);
            }
        }

        public static void UpdateRotation(float horizontal, float vertical)
        {
            var isHitUi = UIUtilities.DidPressHitUI();
            if (isHitUi)
            {
                return;
            }

            // A step is applied only if the resulting pitch stays in range, and otherwise it is
            // dropped rather than clamped. At 30 degrees with vertical 4, the future angle is 26,
            // inside 5..75, so the camera turns by -4 about its right axis.
            var currentVerticalAngle = _cameraTransform.eulerAngles.x;
            var futureVerticalAngle = currentVerticalAngle - vertical;

            if (futureVerticalAngle <= _maxVerticalAngle && futureVerticalAngle >= _minVerticalAngle)
            {
                _cameraTransform.RotateAround(MarkerPosition, _cameraTransform.right, -vertical);
            }

            // Yaw around the world up axis through the origin keeps the distance and is applied
            // even when the pitch step was dropped.
            _cameraTransform.RotateAround(MarkerPosition, Vector3.up, horizontal);

            // RotateAround moves the position as well as the rotation, so both are recorded.
            RecordRotation();
            RecordPosition();
        }

        public static void UpdatePanningPosition(float horizontal, float vertical)
        {
            var isHitUi = UIUtilities.DidPressHitUI();
            if (isHitUi)
            {
                return;
            }
            
            // The origin's screen position is used to keep it inside a 10% margin. The input is
            // negated so that the scene follows the drag.
            var center = Camera.main.WorldToScreenPoint(Vector3.zero);
            var xShift = horizontal *-1;
            var yShift = vertical *-1;

            //Lock x & y on the sides of the screen
            var xLockScreenWidth = Screen.width * 0.1f;
            var yLockScreenHeight = Screen.height * 0.1f;

            // An axis moves if the shifted center stays inside the margins. If the center already
            // sits in a margin, it moves only when the shift points back toward the middle. With a
            // width of 1000 the margin is 100, and a center at 90 accepts only a negative xShift.
            if ((center.x + xShift > xLockScreenWidth && center.x + xShift < Screen.width - xLockScreenWidth) ||
                center.x <= xLockScreenWidth && xShift < 0 || center.x >= Screen.width - xLockScreenWidth && xShift > 0)
            {
                _cameraTransform.position += _cameraTransform.right * xShift;
            }

            if ((center.y + yShift > yLockScreenHeight && center.y + yShift < Screen.height - yLockScreenHeight) ||
                center.y <= yLockScreenHeight && yShift < 0 || center.y >= Screen.height - yLockScreenHeight && yShift > 0)
            {
                _cameraTransform.position += _cameraTransform.up * yShift;
            }

            RecordPosition();
        }

        /// <summary>
        /// The delta is scaled by target distance over twice the maximum, so steps shrink near the
        /// model. With range 10..100, target 100 and delta 100, the factor is 0.5 and the new
        /// target is 150, inside the clamp of [13, 200]. SetZoomTarget then places the camera at
        /// 100, so the stored target can run past the range that the position obeys.
        /// </summary>
        public static void UpdateZoom(float deltaDistance, bool ignoreUi = false)
        {
            var isHitUi = UIUtilities.DidPressHitUI();
            if (isHitUi && ignoreUi == false)
            {
                return;
            }

            if (_zoomRange == null)
            {
                return;
            }

            var zoomFactor = 1.3f;
            var minClampDistance = _zoomRange.Min * zoomFactor;
            var maxClampDistance = _zoomRange.Max * 2;

            var inverseLerp = Mathf.InverseLerp(0, maxClampDistance, _targetDistance);
            var newDistance = _targetDistance + deltaDistance * inverseLerp;
            _targetDistance = Mathf.Clamp(newDistance, minClampDistance, maxClampDistance);
            SetZoomTarget(_targetDistance);
        }

        public static void SetZoomTarget(float target)
        {
            var clampedDistance = Mathf.Clamp(target, _zoomRange.Min, _zoomRange.Max);
            // The camera keeps its direction from the origin and only its distance changes. A
            // camera sitting exactly at the origin has no direction and stays there.
            var nextPositionTarget = _cameraTransform.position.normalized * clampedDistance;
            SetPosition(nextPositionTarget);
        }

        /// <summary>
        /// The rotation is recorded here. SetZoomTarget records the position after moving it.
        /// </summary>
        public static void SetFromModel(Transform cameraPivot, Transform cameraPlaceholder)
        {
            SetPosition(cameraPlaceholder.position);
            _cameraTransform.LookAt(cameraPivot.position);
            
            RecordRotation();

            // The distance is measured to the world origin, not to the pivot. Clamping it can move
            // the camera off the placeholder along the origin direction.
            _targetDistance = Vector3.Distance(cameraPlaceholder.position, Vector3.zero);
            SetZoomTarget(_targetDistance); //push this settings through Clamp()
        }

        public static float GetZoomScale()
        {
            // This can reach 2, because UpdateZoom allows targets up to twice the maximum. Callers
            // clamp it.
            return _targetDistance / _zoomRange.Max;
        }

        /// <summary>
        /// The start pose comes back, but the stored target distance is kept. Passing ignoreUi true
        /// makes the zoom re-apply even when a UI press is detected, so the camera ends at the
        /// current target distance along the start direction.
        /// </summary>
        public static void ResetToOrigin()
        {
            SetPosition(_startPosition);
            SetRotation(_startRotation);
            UpdateZoom(0, true);
        }

        /// <summary>
        /// Every position write goes through here, so the recorded pose cannot fall behind the
        /// transform.
        /// </summary>
        private static void SetPosition(Vector3 position)
        {
            _cameraTransform.position = position;
            RecordPosition();
        }

        private static void RecordPosition()
        {
            _activePosition = _cameraTransform.position;
        }

        private static void SetRotation(Quaternion rotation)
        {
            _cameraTransform.rotation = rotation;
            RecordRotation();
        }

        private static void RecordRotation()
        {
            _activeRotation = _cameraTransform.rotation;
        }
    }
}
