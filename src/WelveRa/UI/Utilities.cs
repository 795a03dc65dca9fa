using UnityEngine;

namespace WelveRa.UI
{
    /// <summary>
    /// Device helpers for the UI.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Screens with a diagonal of at least this many inches count as tablets.
        /// </summary>
        private const float TABLET_DIAGONAL_INCHES = 6.5f;

        /// <summary>
        /// A device is a tablet when its physical screen diagonal, from pixel size and dpi, reaches
        /// 6.5 inches; an unknown dpi (0) never counts as a tablet.
        /// </summary>
        public static bool GetIsDeviceTablet()
        {
            float dpi = Screen.dpi;
            if (dpi <= 0f)
            {
                return false;
            }

            float width = Screen.width / dpi;
            float height = Screen.height / dpi;
            return Mathf.Sqrt(width * width + height * height) >= TABLET_DIAGONAL_INCHES;
        }
    }
}
