using UnityEngine;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// Defines a case element for displaying case information in a 3D space in the scene.
    /// </summary>
    public interface IInfoElement : ICaseElement
    {
        /// <summary>
        /// Gets the body part of the element.
        /// </summary>
        /// <returns>The body part of the element.</returns>
        string GetBody();

        /// <summary>
        /// Gets the header part of the element.
        /// </summary>
        /// <returns>The header part of the element.</returns>
        string GetHeader();
    }
}
