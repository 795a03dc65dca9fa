using WelveRa.DataModel.AssetContainers;
using WelveRa.UI.CaseView;

using System;
using UnityEngine;

namespace WelveRa.DataModel
{

    /// <summary>
    /// A representation of cases, which may either be offline or fetched from the server.
    /// </summary>
    public interface ICase : IComparable<ICase>
    {
        /// <summary>
        /// Gets value indicating if the case is cached.
        /// </summary>
        bool IsCached { get; }

        /// <summary>
        /// Gets value indicating if the case is embedded into the app or not.
        /// </summary>
        bool IsEmbedded { get; }

        /// <summary>
        /// Gets the case name, which is displayed in the top of the content panel.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets description which will be displayed inside the content panel.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets or sets the primary CaseButton that this case is bound to.
        /// </summary>
        CaseButton Button { get; set; }

        /// <summary>
        /// Retrieves the sprite (image) representation of the case.
        /// </summary>
        /// <returns>The sprite (image) representation of the case.</returns>
        Sprite GetSprite();

        /// <summary>
        /// Gets value indicating whether the case is AR capable.
        /// </summary>
        bool IsARCapable { get; }

        /// <summary>
        /// Gets value indicating whether the case is 360 degree capable.
        /// </summary>
        bool Is360Capable { get; }

        /// <summary>
        /// Gets value indicating whether the case is VR capable.
        /// </summary>
        bool IsVRCapable { get; }

        /// <summary>
        /// Gets value indicating whether the case is geopositional capable.
        /// </summary>
        bool IsGeopositionalCapable { get; }

        /// <summary>
        /// Gets value indicating if the case is accessible in public mode.
        /// </summary>
        bool HasPublicAccess { get; }

        /// <summary>
        /// Gets the capabilities of this case.
        /// </summary>
        CaseCapabilities Capabilities { get; }

        /// <summary>
        /// Gets the context.
        /// </summary>
        IContext Context { get; }

        /// <summary>
        /// Gets the layers.
        /// </summary>
        ILayer[] Layers { get; }

        /// <summary>
        /// Gets the desired zoom range of the camera.
        /// </summary>
        Range ZoomRange { get; }

        /// <summary>
        /// Gets the manifest the content was loaded from.
        /// </summary>
        CaseManifest GetManifest();

        /// <summary>
        /// Gets the scale of the case.
        /// </summary>
        float Scale { get; }

        /// <summary>
        /// Gets the asset container containing this cases assets.
        /// </summary>
        /// <returns>This cases asset container.</returns>
        ICaseAssetContainer GetAssetContainer();

        /// <summary>
        /// Sets the asset container of this case.
        /// </summary>
        /// <param name="assetContainer">The asset container to set.</param>
        void SetAssetContainer(ICaseAssetContainer assetContainer);

        /// <summary>
        /// Sets indication of if the case is cached or not.
        /// </summary>
        /// <param name="isCached">true if case is cached; otherwise, false.</param>
        void SetIsCached(bool isCached);
	}
}
