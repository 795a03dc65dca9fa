// Stand-in for UnityEngine.Camera (Unity engine): perspective projection onto Screen.width x Screen.height pixels.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float _fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindInScene<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }

                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var focal = (float)(1.0 / System.Math.Tan(_fieldOfView * 0.5 * System.Math.PI / 180.0));
            float width = Screen.width;
            float height = Screen.height;
            var x = (local.x * focal * height / width / local.z + 1f) * 0.5f * width;
            var y = (local.y * focal / local.z + 1f) * 0.5f * height;
            return new Vector3(x, y, local.z);
        }
    }
}
