using UnityEngine;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// Defines a case element for representing equirectangular images placed into the case environment.
    /// </summary>
    public interface IEquirectangularElement : ICaseElement
    {
        /// <summary>
        /// Gets the image name.
        /// </summary>
        /// <returns>The image name.</returns>
        string GetFileName();

        /// <summary>
        /// Gets the image texture.
        /// </summary>
        /// <returns>The image texture.</returns>
        Texture2D GetEquirectangularImage();
    }
}
