/*
 * Turns touch gestures into ExplorationCamera calls. Exactly one moving finger orbits the camera.
 * Two or more fingers pinch-zoom when the first two move in opposing directions, and pan when they
 * move roughly together and drag is enabled. Two fields carry state across frames:
 * _wasZoomingLastFrame blocks panning on the frame right after a pinch, and _startPoint holds the
 * last two-finger midpoint.
 */
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.UI;

namespace WelveRa.Interaction
{
    internal sealed class TouchModelInteraction : IModelInteraction
    {
        /// <summary>
        /// A touch delta of 80 becomes 4, the editor's per-axis rotation speed.
        /// </summary>
        private const float ROTATION_SPEED = 0.05f;
		// Per pixel of finger movement: the speed that panning had at 30 frames a second.
		private const float PANNING_SPEED = -.8f / 30f;
        /// <summary>
        /// A pinch whose finger gap changes by 20 gives a zoom delta of 36.
        /// </summary>
        private const float ZOOM_SPEED = 1.8f;

		private bool _wasZoomingLastFrame;
        private bool _isDragEnabled;

		private Vector2 _startPoint = Vector2.zero;

        private bool _isInputEnabled = true;

        public void InputUpdate()
        {
            if (!_isInputEnabled) return;

            var singleTouch = IsSingleTouch();
            var multiTouch = IsMultiTouch();

            // Began and Stationary frames of a single touch do nothing.
            if (singleTouch && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                var touch = Input.GetTouch(0);
                var deltaTouchPosition = touch.FixedTouchDelta() * ROTATION_SPEED;

                ExplorationCamera.UpdateRotation(deltaTouchPosition.x, deltaTouchPosition.y);
            }
            else if (multiTouch)
            {
                var touchZero = Input.GetTouch(0);
                var touchOne = Input.GetTouch(1);
                // The previous positions are rebuilt by subtracting each touch's FixedTouchDelta
                // from its current position.
                var touchZeroPrevPos = touchZero.position - touchZero.FixedTouchDelta();
                var touchOnePrevPos = touchOne.position - touchOne.FixedTouchDelta();

                // This is the angle between the two fingers' movement vectors. Fingers spreading
                // apart horizontally give 180, a pinch; both sliding right give 0, a drag.
                var angle = Vector2.Angle((touchZeroPrevPos - touchZero.position), (touchOnePrevPos - touchOne.position));
                // The previous frame's flag is read before it is overwritten, so the drag below
                // can see it.
                var previousFrameZoomstate = _wasZoomingLastFrame;
                
                if (angle > 90)
                {
                    _wasZoomingLastFrame = true;
                    CalculatePinchZoom(touchZero, touchOne, touchZeroPrevPos, touchOnePrevPos);    
                }
                else
                {
                    _wasZoomingLastFrame = false;
                }

                if (_isDragEnabled)
                {
                    // A drag frame that directly follows a pinch frame moves nothing.
                    // CalculateTwoTouchDrag still updates _startPoint on that frame, so the next
                    // offset is measured from it.
                    var doMovement = angle <= 90 && !previousFrameZoomstate;
                    CalculateTwoTouchDrag(touchZero, touchOne, doMovement);
                }
            }
        }

        private static bool IsSingleTouch()
        {
            return Input.touchCount == 1;
        }

        private static bool IsMultiTouch()
        {
            return Input.touchCount > 1;
        }

        public void SetDragMoveEnabled(bool enabled)
        {
            _isDragEnabled = enabled;
        }

        private void CalculatePinchZoom(Touch touchZero,
                                               Touch touchOne,
                                               Vector2 touchZeroPrevPos,
                                               Vector2 touchOnePrevPos)
        {
            // Both fingers must be in the Moved phase, so a pinch with one still finger is
            // ignored.
            if (touchZero.phase != TouchPhase.Moved || touchOne.phase != TouchPhase.Moved)
            {
                return;
            }

            var prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Spreading the fingers gives a negative difference: a gap that grows from 200 to 220
            // gives -20 × 1.8 = -36, which shortens the camera distance.
            var difference = prevMagnitude - currentMagnitude;
            var deltaZoom = difference * ZOOM_SPEED;

            ExplorationCamera.UpdateZoom(deltaZoom);
        }

        private void CalculateTwoTouchDrag(Touch touchZero, Touch touchOne, bool doMovement)
        {
            var tooFewFingersTouching = Input.touchCount < 2;
            if (tooFewFingersTouching)
            {
                return;
            }

            var midpoint = GetMidpoint(touchZero, touchOne);
            // When the second finger has just touched down, the start point resets to the current
            // midpoint, so the first offset is zero.
            var beganPressing = IsBegun(touchZero, touchOne);
            if (beganPressing)
            {
                _startPoint = midpoint;
            }

            var moved = touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved;
            if (!moved)
            {
                return;
            }

            // _startPoint is replaced on every moved frame, so the offset is this frame's movement
            // only.
            var offset = _startPoint - midpoint;
            _startPoint = midpoint;

            if (offset.magnitude > 0 && doMovement)
            {
                // PANNING_SPEED is about -0.0267; at zoom scale 0.5 it halves to about -0.0133, so
                // a 30-pixel offset pans by about -0.4.
                var zoomScale = ExplorationCamera.GetZoomScale();
                zoomScale = Mathf.Clamp(zoomScale, 0.1f, 1f);
                // Like rotation and zoom, not scaled by frame time: the offset is already this
                // frame's own movement, so panning speed does not depend on frame rate.
                var finalPanningSpeed = PANNING_SPEED * zoomScale;
                
                ExplorationCamera.UpdatePanningPosition(offset.x * finalPanningSpeed, offset.y * finalPanningSpeed);
            }
        }

        private static bool IsBegun(Touch touch1, Touch touch2)
        {
            // Only the second touch's Began phase counts. A first finger in Began, Stationary or
            // Moved qualifies, but a second finger that is not beginning always returns false.
            return touch1.phase == TouchPhase.Began && touch2.phase == TouchPhase.Began
                          || (touch1.phase == TouchPhase.Stationary
                              && touch2.phase == TouchPhase.Began)
                          || (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Began);
        }

        private static Vector2 GetMidpoint(Touch touch1, Touch touch2)
        {
            return Vector2.Lerp(touch1.position, touch2.position, 0.5f);
        }

        public void ResetCamera()
        {
            ExplorationCamera.ResetToOrigin();
        }

        public void EnableInput(bool isInputEnabled)
        {
            _isInputEnabled = isInputEnabled;
        }
    }
}
