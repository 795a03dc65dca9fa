using WelveRa.DataModel.CaseElements;
using WelveRa.DataModel.Location;

using UnityEngine;

namespace WelveRa.DataModel.AssetContainers
{
    /// <summary>
    /// Defines a container for case content. Since unity doesnt allow storing Asset Bundles and GameObjects, another type of container is needed.
    /// </summary>
    public interface ICaseAssetContainer
    {
        /// <summary>
        /// Gets the bundle containing the model of the case.
        /// </summary>
        /// <returns>The bundle containing the model of the case.</returns>
        AssetBundle GetMainModelBundle();

        /// <summary>
        /// Gets the bundle containing the geopositional model of the case.
        /// </summary>
        /// <returns>The bundle containing the geopositional model of the case.</returns>
        AssetBundle GetGeoModelBundle();

        /// <summary>
        /// Gets case elements containing various assets and sprites.
        /// </summary>
        /// <returns>Case elements containing various assets and sprites.</returns>
        CaseElementContainer GetCaseElements();

        /// <summary>
        /// Gets the location data associated with this case.
        /// </summary>
        /// <returns>The location data associated with this case.</returns>
        ILocationData GetLocationData();

        /// <summary>
        /// Gets the raw bytes of the bundle containing the main model of the case.
        /// </summary>
        /// <returns>The raw bytes of the bundle containing the main model of the case.</returns>
        byte[] GetMainModelBytes();

        /// <summary>
        /// Gets the raw bytes of the bundle containing the geopositional model of the case.
        /// </summary>
        /// <returns>The raw bytes of the bundle containing the geopositional model of the case.</returns>
        byte[] GetGeoModelBytes();

        /// <summary>
        /// Unloads asset bundles.
        /// </summary>
        void UnloadAssetBundles();
    }
}
