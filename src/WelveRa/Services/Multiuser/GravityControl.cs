/*
 * Keeps an object at a set height above the floor below it. It eases the object's y toward 1.5
 * units times the scaling ratio above the ray hit. If there is no floor within 10 units (a range
 * that is not scaled), the object keeps its height.
 */
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    public class GravityControl : MonoBehaviour
    {
        private const float RANGE = 10;
        private const float CAMERA_HEIGHT = 1.5f;
        private const float LERP_SPEED = 2;
        private float _scalingRatio = 1;

        public void SetScalingRatio(float scale)
        {
            _scalingRatio = scale;
        }

        private void Update()
        {
            RaycastFloor();
        }
        
        private void RaycastFloor()
        {
            Ray ray = new Ray(transform.position, Vector3.down);
            Vector3 endPoint = transform.position;

            if (Physics.Raycast(ray, out RaycastHit hit, RANGE))
            {
                // Example: a floor hit at y 0 with ratio 2 gives a target y of 3.
                endPoint = hit.point + Vector3.up * (CAMERA_HEIGHT * _scalingRatio);
            }

            // using lerp to avoid step-like behaviour
            float yPos = Mathf.Lerp(transform.position.y, endPoint.y, Time.deltaTime * LERP_SPEED);
            transform.position = new Vector3(transform.position.x, yPos, transform.position.z);
        }
    }
}
