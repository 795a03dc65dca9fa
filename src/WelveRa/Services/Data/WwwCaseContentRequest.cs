/*
 * Loads every asset of one case from disk and reports through a single countdown.
 * GetCaseAssetContent fixes the expected count from the manifest's capabilities, then starts one
 * request per file through Load. Each finished request runs its own setter on the shared container
 * or element lists, then OnItemLoaded. When the loaded count reaches the expected count, the
 * container is attached to the case and the ready callback fires. The equirectangular list adds
 * its images to the count only after that list has arrived.
 */
using System;
using WelveRa.DataModel;
using WelveRa.DataModel.AssetContainers;
using WelveRa.DataModel.CaseElements;
using WelveRa.DataModel.Location;
using WelveRa.Services.Data.Async;

namespace WelveRa.Services.Data
{
    /// <summary>
    /// Reads a case's assets from a local root folder in the layout CacheDataSaver writes (root +
    /// case Path): the model bundles, LocationData.json, the element lists and the 360° images.
    /// Builds one container, attaches it to the case and calls back once.
    /// </summary>
    internal sealed class WwwCaseContentRequest
    {
        private readonly string _caseDirectory;
        /// <summary>
        /// One container is filled by all requests; it is handed to the case only after every item
        /// has loaded.
        /// </summary>
        private readonly CaseAssetContainer _container = new CaseAssetContainer();
        private readonly CaseElementContainer _elements = new CaseElementContainer();
        private ICase _case;
        private Action<float> _onProgress;
        private Action _onCaseDataReady;
        /// <summary>
        /// Target of the countdown, raised later by the number of 360° images.
        /// </summary>
        private int _itemsToLoad;
        private int _loadedItems;

        public WwwCaseContentRequest(string rootDirectory, ICase @case)
        {
            _caseDirectory = rootDirectory + @case.GetManifest().Path;
        }

        public void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady, bool loadOnlyMainModel)
        {
            _case = @case;
            _onProgress = onProgress;
            _onCaseDataReady = onCaseDataReady;
            // The element lists are attached before loading starts, so entries written by later
            // callbacks are already reachable through the container.
            _container.SetCaseElements(_elements);

            var capabilities = @case.GetManifest().Capabilities;
            // The geo model and its location data load only when the full set is wanted and the
            // case supports geo positioning.
            var loadGeoModel = !loadOnlyMainModel && capabilities.IsGeopositionalCapable;
            // Every item is counted before the first one starts.
            _itemsToLoad = 2 + (loadGeoModel ? 2 : 0) + (capabilities.IsVRCapable ? 1 : 0) + (capabilities.Is360Capable ? 1 : 0);

            Load(new AsyncFileRequest(IgnoreProgress), Locations.GetPlatformDependentModelFileName(), _container.SetMainModelBundle);
            if (loadGeoModel)
            {
                Load(new AsyncFileRequest(IgnoreProgress), Locations.GetPlatformDependentGeoModelFileName(), _container.SetGeoModelBundle);
                Load(new AsyncJsonRequest<LocationData>(IgnoreProgress), "LocationData.json", data => _container.SetGeoPositionData(data));
            }

            Load(new AsyncJsonRequest<InfoElementContainer>(IgnoreProgress), Locations.CaseElementsDirectory + "InfoElements.json", list =>
            {
                // A missing or unreadable list still counts as loaded, so the element list is just
                // left unset.
                if (list != null) _elements.InfoElements = list.InfoElements;
            });
            if (capabilities.IsVRCapable)
            {
                Load(new AsyncJsonRequest<NavigationElementContainer>(IgnoreProgress), Locations.CaseElementsDirectory + "NavigationElements.json", list =>
                {
                    if (list != null) _elements.NavigationElements = list.NavigationElements;
                });
            }
            if (capabilities.Is360Capable)
            {
                Load(new AsyncJsonRequest<EquirectangularElementContainer>(IgnoreProgress), Locations.CaseElementsDirectory + "EquirectangularElements.json", OnEquirectangularElementsLoaded);
            }
        }

        private void OnEquirectangularElementsLoaded(EquirectangularElementContainer list)
        {
            if (list == null || list.EquirectangularElements == null)
            {
                // An empty result adds no images, and the list itself is still counted as loaded
                // by Load.
                return;
            }

            _elements.EquirectangularElements = list.EquirectangularElements;
            // Counted here, before this list itself is marked loaded, so the total cannot be reached early.
            _itemsToLoad += list.EquirectangularElements.Length;
            foreach (var element in list.EquirectangularElements)
            {
                var imagePath = Locations.CaseElementsDirectory + Locations.EquirectangularImageDirectory + element.GetFileName();
                Load(new AsyncTexture2DRequest(IgnoreProgress), imagePath, element.SetEquirectangularImage);
            }
        }

        private void Load<T>(AsyncRequest<T> request, string relativePath, Action<T> onLoaded)
        {
            // The case folder is prefixed here, so callers pass paths relative to the case.
            request.StartLoading(_caseDirectory + relativePath, result =>
            {
                onLoaded(result);
                OnItemLoaded();
            });
        }

        private void OnItemLoaded()
        {
            _loadedItems++;
            // Progress is loaded over expected items; with 9 expected, the fourth item reports 4/9
            // ≈ 0.44.
            _onProgress((float) _loadedItems / _itemsToLoad);
            // Equality, not greater-or-equal, so the ready callback can fire only once.
            if (_loadedItems == _itemsToLoad)
            {
                _case.SetAssetContainer(_container);
                _onCaseDataReady();
            }
        }

        /// <summary>
        /// Per-file progress is dropped; overall progress comes only from OnItemLoaded.
        /// </summary>
        private static void IgnoreProgress(float progress)
        {
        }
    }
}
