using UnityEngine;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// Defines a case element which is used for placing UI elements in the case environment.
    /// </summary>
    public interface ICaseElement
    {
        /// <summary>
        /// Gets the position to place this element at.
        /// </summary>
        /// <returns>The position to place this element at.</returns>
        Vector3 GetPosition();

        /// <summary>
        /// Gets the rotation to set for this element.
        /// </summary>
        /// <returns>The rotation to set for this element.</returns>
        Quaternion GetRotation();
    }
}
