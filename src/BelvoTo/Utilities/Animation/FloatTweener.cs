/*
 * Supplies Tweener with float interpolation through Mathf.LerpUnclamped, so curve values outside
 * 0..1 overshoot past either endpoint.
 */
using UnityEngine;

namespace BelvoTo.Utilities.Animation
{
    /// <summary>
    /// Tweens a float.
    /// </summary>
    public sealed class FloatTweener : Tweener<float>
    {
        protected override float Interpolate(float from, float to, float t)
        {
            return Mathf.LerpUnclamped(from, to, t);
        }
    }
}
