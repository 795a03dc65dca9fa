/*
 * Draws an avatar's pointing ray as a two-point line, from the body to where the head's forward
 * ray lands, with a marker object at the end. EnablePointer turns the line on and off, and
 * SetScaleRatio scales it. While enabled, the line is recomputed every frame, with its end point
 * eased toward the new target.
 */
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    /// <summary>
    /// Handles avatar line rendering and management. Local and remote.
    /// </summary>
    public class AvatarPointer : MonoBehaviour
    {
        private const float LINE_WIDTH = 0.05f;
        private const float RAY_DISTANCE = 25f;

        [SerializeField]
        private Transform _headTransform;
        [SerializeField]
        private LineRenderer _lineRenderer;
        [SerializeField]
        private Transform _pointerEnd;

        /// <summary>
        /// Scales the ray's reach and the line's width; set from the avatar's marker ratio.
        /// </summary>
        private float _scaleRatio = 1;

        private void Start()
        {
            // Starts hidden until EnablePointer(true) is called.
            DisableLine();
        }

        public void EnablePointer(bool isEnabled)
        {
            UpdateLineState(isEnabled);
        }

        public void SetScaleRatio(float scale)
        {
            _scaleRatio = scale;          
            SetPointerEndScale();
            SetLineWidth();
        }

        private void SetLineWidth()
        {
            _lineRenderer.widthMultiplier = LINE_WIDTH * _scaleRatio;
        }

        private void SetPointerEndScale()
        {
            // The end marker's size is fixed at 0.1, whatever the ratio.
            _pointerEnd.localScale = Vector3.one * 0.1f;
        }

        private void UpdateLineState(bool isEnabled)
        {
            // Repeated calls with the same state do nothing, so DisableLine's reset runs only on a
            // real change.
            if (_lineRenderer.enabled == isEnabled)
            {
                return;
            }

            if (isEnabled)
            {
                EnableLine();
            }
            else
            {
                DisableLine();
            }
        }

        private void Update()
        {
            UpdatePointer();
        }
        
        private void UpdatePointer()
        {
            if (!_lineRenderer.enabled)
            {
                return;
            }

            // Update ray
            SetLineStartingPoint();

            // The head ray finds the looked-at point within 25 × ratio (12.5 at ratio 0.5). On a
            // miss, the end is placed at full reach.
            Ray ray = new Ray(_headTransform.position, _headTransform.forward);
            Vector3 lineEndPoint;

            if (Physics.Raycast(ray, out RaycastHit hit, RAY_DISTANCE * _scaleRatio))
            {
                lineEndPoint = hit.point;
            } else
            {
                // Arbitrary line length
                lineEndPoint = _headTransform.position + _headTransform.forward * RAY_DISTANCE * _scaleRatio;
            }

            // The line starts at the body. A second ray from the body toward that point stops the
            // line at the first obstacle in between.
            Vector3 newDirection = lineEndPoint - transform.position;

            Ray rayFromBody = new Ray(transform.position, newDirection);
            if (Physics.Raycast(rayFromBody, out RaycastHit hitFromBody, RAY_DISTANCE * _scaleRatio))
            {
                SetLineEndPoint(hitFromBody.point);
            }
            else
            {
                SetLineEndPoint(lineEndPoint);
            }

            // Replaces the width set by SetLineWidth every frame, using the world y scale instead
            // of the stored ratio.
            _lineRenderer.widthMultiplier = LINE_WIDTH * transform.lossyScale.y;
        }

        private Vector3 GetLerpedValue(Vector3 targetPosition)
        {
            // Moves the end 6 × deltaTime of the way to the target, about 10% per frame at 60 fps.
            // The end marker follows the same eased point.
            return Vector3.Lerp(_lineRenderer.GetPosition(1), targetPosition, Time.deltaTime * 6);
        }

        private void SetLineEndPoint(Vector3 position)
        {
            var lerpedPosition = GetLerpedValue(position);
            _lineRenderer.SetPosition(1, lerpedPosition);
            _pointerEnd.position = lerpedPosition;
        }

        private void SetLineStartingPoint()
        {
            _lineRenderer.SetPosition(0, transform.position);
        }

        private void EnableLine()
        {
            _lineRenderer.enabled = true;
            _pointerEnd.gameObject.SetActive(true);
        }

        private void DisableLine()
        {
            _lineRenderer.enabled = false;
            // Parks the end marker at the pointer's local origin while the line is hidden.
            _pointerEnd.localPosition = Vector3.zero;
            _pointerEnd.gameObject.SetActive(false);
        }
    }
}
