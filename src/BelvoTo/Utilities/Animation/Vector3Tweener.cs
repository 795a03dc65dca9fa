/*
 * Supplies Tweener with position interpolation through Vector3.LerpUnclamped, so an animation
 * curve leaving 0..1 carries the vector beyond either endpoint.
 */
using UnityEngine;

namespace BelvoTo.Utilities.Animation
{
    /// <summary>
    /// Tweens a Vector3.
    /// </summary>
    public sealed class Vector3Tweener : Tweener<Vector3>
    {
        protected override Vector3 Interpolate(Vector3 from, Vector3 to, float t)
        {
            return Vector3.LerpUnclamped(from, to, t);
        }
    }
}
