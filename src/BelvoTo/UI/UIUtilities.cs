using UnityEngine;
using UnityEngine.EventSystems;

namespace BelvoTo.UI
{
    /// <summary>
    /// UI helpers for input handling.
    /// </summary>
    public static class UIUtilities
    {
        /// <summary>
        /// True when the current touch (the first one) or else the mouse pointer is over a UI
        /// element; false without an event system.
        /// </summary>
        public static bool DidPressHitUI()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                return false;
            }

            if (Input.touchCount > 0)
            {
                return eventSystem.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }

            return eventSystem.IsPointerOverGameObject();
        }
    }
}
