using UnityEngine;

namespace WelveRa.DataModel
{
    public static class ExtensionMethods
    {
        public static bool IsOdd(this int value)
        {
            return value % 2 != 0;
        }

        /// <summary>
        /// The touch's movement scaled from the touch's own sample interval to this frame's time,
        /// so the delta does not depend on how often the device reports touches.
        /// </summary>
        public static Vector2 FixedTouchDelta(this Touch touch)
        {
            if (touch.deltaTime <= 0f)
            {
                return touch.deltaPosition;
            }

            return touch.deltaPosition * (Time.deltaTime / touch.deltaTime);
        }
    }
}
