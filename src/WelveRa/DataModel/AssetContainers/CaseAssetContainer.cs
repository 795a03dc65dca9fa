/*
 * Holds what was downloaded for one case: model bundle bytes, element lists and location data. The
 * getters create each AssetBundle from its bytes on first call and keep it in a field.
 * UnloadAssetBundles unloads any loaded bundle and clears both fields but leaves the bytes in
 * place, so the next getter call builds the bundle again. The byte getters hand back the same
 * arrays, for example for caching.
 */
using WelveRa.DataModel.CaseElements;
using WelveRa.DataModel.Location;
using UnityEngine;

namespace WelveRa.DataModel.AssetContainers
{
    /// <summary>
    /// Keeps the raw model bundle bytes (for the cache) and loads each bundle from them on first
    /// request. A bundle unloaded by its user is loaded again on the next request.
    /// </summary>
    public class CaseAssetContainer : ICaseAssetContainer
    {
        /// <summary>
        /// Kept after a bundle is loaded so it can be rebuilt and returned by the byte getters;
        /// null means no model.
        /// </summary>
        private byte[] _mainModelBytes;
        private byte[] _geoModelBytes;
        /// <summary>
        /// Null until first requested, and again after UnloadAssetBundles.
        /// </summary>
        private AssetBundle _mainModelBundle;
        private AssetBundle _geoModelBundle;
        private CaseElementContainer _caseElements;
        private ILocationData _locationData;

        /// <summary>
        /// An empty array (a failed download) is kept as no model.
        /// </summary>
        public void SetMainModelBundle(byte[] bytes)
        {
            _mainModelBytes = bytes != null && bytes.Length > 0 ? bytes : null;
        }

        public void SetGeoModelBundle(byte[] bytes)
        {
            _geoModelBytes = bytes != null && bytes.Length > 0 ? bytes : null;
        }

        public void SetCaseElements(CaseElementContainer caseElements)
        {
            _caseElements = caseElements;
        }

        public void SetGeoPositionData(ILocationData locationData)
        {
            _locationData = locationData;
        }

        public AssetBundle GetMainModelBundle()
        {
            // Unity's overloaded null check is also true for a bundle that was unloaded elsewhere,
            // so that case triggers a reload as well.
            if (_mainModelBundle == null && _mainModelBytes != null)
            {
                _mainModelBundle = AssetBundle.LoadFromMemory(_mainModelBytes);
            }
            return _mainModelBundle;
        }

        public AssetBundle GetGeoModelBundle()
        {
            if (_geoModelBundle == null && _geoModelBytes != null)
            {
                _geoModelBundle = AssetBundle.LoadFromMemory(_geoModelBytes);
            }
            return _geoModelBundle;
        }

        public CaseElementContainer GetCaseElements()
        {
            return _caseElements;
        }

        public ILocationData GetLocationData()
        {
            return _locationData;
        }

        public byte[] GetMainModelBytes()
        {
            return _mainModelBytes;
        }

        public byte[] GetGeoModelBytes()
        {
            return _geoModelBytes;
        }

        public void UnloadAssetBundles()
        {
            if (_mainModelBundle != null)
            {
                // Unload(false) frees the bundle but keeps objects already loaded from it alive.
                _mainModelBundle.Unload(false);
            }
            if (_geoModelBundle != null)
            {
                _geoModelBundle.Unload(false);
            }
            // Cleared so the next getter call loads from the kept bytes instead of returning an
            // unloaded bundle.
            _mainModelBundle = null;
            _geoModelBundle = null;
        }
    }
}
