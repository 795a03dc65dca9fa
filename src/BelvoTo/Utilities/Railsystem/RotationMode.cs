/*
 * Declares three rotation modes, None, TwoDimensional and ThreeDimensional, numbered 0 to 2.
 */
using UnityEngine;

namespace BelvoTo.Utilities.Railsystem
{

    public enum RotationMode { None, TwoDimensional, ThreeDimensional }
}
