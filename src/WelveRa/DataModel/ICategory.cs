using System;

using UnityEngine;

namespace WelveRa.DataModel
{
    /// <summary>
    /// A representation of project categories, which may either have been embedded into the app or fetched off the server.
    /// </summary>
    public interface ICategory : IComparable<ICategory>
    {
        /// <summary>
        /// Gets the name of the project (VFR station, Noerrebro lejlighed, etc.) which is used as the category name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the preview image for the category.
        /// </summary>
        Sprite GetSprite();

        /// <summary>
        /// Gets the manifest the category was loaded from.
        /// </summary>
        CategoryManifest GetManifest();
    }
}
