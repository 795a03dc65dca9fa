/*
 * Turns mouse input into camera moves each time InputUpdate is called. The left button alone
 * orbits the camera, both buttons pan when drag is enabled, and the scroll wheel zooms. Every
 * effect goes through static ExplorationCamera calls, so this class keeps only the two flags set
 * by SetDragMoveEnabled and EnableInput.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelveRa.Interaction
{
    internal sealed class EditorModelInteraction : IModelInteraction
    {
        private const float ROTATION_SPEED = 4f;
        private const float PANNING_SPEED = 1f;
        private const float ZOOM_SPEED = 1000;
        
        private bool _isDragEnabled;
        private bool _isInputEnabled = true;

        public void InputUpdate()
        {
            if (!_isInputEnabled) return;

            // Attempted drag-rotation
            if (Input.GetMouseButton(0) && !Input.GetMouseButton(1))
            { 
                var horizontal = Input.GetAxis("Mouse X") * ROTATION_SPEED;
                var vertical = Input.GetAxis("Mouse Y") * ROTATION_SPEED;
                    
                ExplorationCamera.UpdateRotation(horizontal, vertical);
            }

            if (_isDragEnabled && Input.GetMouseButton(0) && Input.GetMouseButton(1))
            {
                // GetZoomScale is target distance over the zoom maximum and can exceed 1, so it is
                // clamped to 0.1..1. At scale 0.5 a mouse axis of 2 pans by 1, so panning slows as
                // the camera closes in.
                var zoomScale = ExplorationCamera.GetZoomScale();
                zoomScale = Mathf.Clamp(zoomScale, 0.1f, 1f);

                var finalPanningSpeed = PANNING_SPEED * zoomScale;
                
                var horizontal = Input.GetAxis("Mouse X") * finalPanningSpeed;
                var vertical = Input.GetAxis("Mouse Y") * finalPanningSpeed;
                
                ExplorationCamera.UpdatePanningPosition(horizontal, vertical);
            }

            // Attempted zoom through mouse scroll, NOOP when no change in value
            var zoomAmount = Input.GetAxis("Mouse ScrollWheel");
            if (zoomAmount != 0)
            {
                // A wheel step of 0.1 becomes 100 here, and UpdateZoom then scales that by how far
                // out the camera already is.
                var deltaZoom = zoomAmount * ZOOM_SPEED;
                ExplorationCamera.UpdateZoom(deltaZoom);
            }
        }

        public void SetDragMoveEnabled(bool enabled)
        {
            _isDragEnabled = enabled;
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
