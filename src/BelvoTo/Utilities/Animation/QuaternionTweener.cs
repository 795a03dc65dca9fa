/*
 * Supplies Tweener with rotation interpolation through Quaternion.Slerp, which clamps t to 0..1,
 * so curve overshoot stops at the endpoints.
 */
using UnityEngine;

namespace BelvoTo.Utilities.Animation
{
    /// <summary>
    /// Tweens a Quaternion.
    /// </summary>
    public sealed class QuaternionTweener : Tweener<Quaternion>
    {
        protected override Quaternion Interpolate(Quaternion from, Quaternion to, float t)
        {
            return Quaternion.Slerp(from, to, t);
        }
    }
}
