// Stand-in for UnityEngine.Physics, Rigidbody and Gizmos (Unity engine): no colliders exist, so rays never hit.
namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// Always a miss in this stub, whereas Unity reports hits against colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public class Rigidbody : Component
    {
        private Vector3? _target;

        /// <summary>
        /// Stored only; nothing here reads it.
        /// </summary>
        public bool isKinematic { get; set; }

        public void MovePosition(Vector3 position)
        {
            if (_target == null)
            {
                Engine.PendingMoves.Add(this);
            }
            _target = position;
        }

        internal void ApplyMove()
        {
            if (_target.HasValue && !_destroyed)
            {
                transform.position = _target.Value;
            }
            _target = null;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing in this stub, while Unity draws the sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
