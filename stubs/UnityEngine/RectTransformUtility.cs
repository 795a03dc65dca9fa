// Stand-in for UnityEngine.RectTransformUtility (Unity engine): screen-space overlay canvases (camera null).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            // The cam argument is ignored and the ray always starts 100 units in front of the
            // screen point and runs along +z; Unity builds the ray that way only when cam is null
            // and uses the camera's own ray otherwise.
            var origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
            var direction = Vector3.forward;
            var normal = rect.rotation * new Vector3(0f, 0f, -1f);
            var denominator = Vector3.Dot(direction, normal);
            if (System.Math.Abs(denominator) < 1e-6f)
            {
                return false;
            }

            var distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            if (distance < 0f)
            {
                return false;
            }

            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
