/*
 * Collects every asset a case needs into one CaseAssetContainer by starting several downloads in
 * parallel and counting how many finish. DownloadAssets always requests the main model bundle and
 * the case elements. For geopositional cases it also requests the geo model bundle and
 * LocationData.json, and it raises _itemsToDownload once per request. Each completion callback
 * stores its result in the container and calls OnAssetFinished. That method reports progress and,
 * on the last item, attaches the container to the case and fires the final callback.
 */
using Amazon.S3;
using WelveRa.DataModel;
using WelveRa.DataModel.AssetContainers;
using WelveRa.DataModel.CaseElements;
using WelveRa.DataModel.Location;
using UnityEngine;

namespace WelveRa.Backend.Loaders
{
    public sealed class CaseAssetDownloader
    {
        private readonly string _bucketName;
        private readonly IAmazonS3 _s3Client;
        private ICase _caseToLoad;
        private System.Action<float> _onProgress;
        private System.Action _callback;
        private CaseAssetContainer _container;
        private CaseManifest _manifest;
        /// <summary>
        /// These counters are never reset, so each instance handles a single DownloadAssets call. A
        /// second call would add to the totals left by the first.
        /// </summary>
        private int _itemsToDownload;
        private int _downloadedItems;

        public CaseAssetDownloader(string bucketName)
        {
            _s3Client = S3ClientBuilder.Build();
            _bucketName = bucketName;
        }

        public void DownloadAssets(ICase caseToLoad, System.Action<float> onProgress, System.Action onCaseAssetsDownloaded)
        {
            _caseToLoad = caseToLoad;
            _onProgress = onProgress;
            _callback = onCaseAssetsDownloaded;
            _container = new CaseAssetContainer();
            _manifest = caseToLoad.GetManifest();

            // Each count is raised before its request starts, and the total must be final before
            // the first result arrives. Otherwise the completion check could match too early.
            _itemsToDownload++;
            // Each bundle gets its own BundleLoader because a loader keeps only one pending
            // callback.
            var bundleLoader = new BundleLoader(_s3Client, _bucketName);
            var modelName = Locations.GetPlatformDependentModelFileName();
            bundleLoader.GetBundle(modelName, OnModelBundleReady, _manifest.Path);

            if (_manifest.Capabilities.IsGeopositionalCapable)
            {
                _itemsToDownload++;
                var geoBundleLoader = new BundleLoader(_s3Client, _bucketName);
                var geoModelName = Locations.GetPlatformDependentGeoModelFileName();
                geoBundleLoader.GetBundle(geoModelName, OnGeoModelBundleReady, _manifest.Path);

                _itemsToDownload++;
                DownloadUtil.LoadJsonFile<LocationData>(_s3Client, _bucketName, _manifest.Path, "LocationData.json", OnGeoPositionDataDownloaded);
            }

            // Need to always load this, as there are several fallbacks if we are not VR / Eq capable
            _itemsToDownload++;
            var caseElementLoader = new CaseElementsLoader(_s3Client, _bucketName);
            caseElementLoader.GetCaseElements(_manifest, OnCaseElementsDownloaded);
            
        }

        private void OnModelBundleReady(byte[] bytes)
        {
            _container.SetMainModelBundle(bytes);
            OnAssetFinished();
        }

        private void OnGeoModelBundleReady(byte[] bytes)
        {
            _container.SetGeoModelBundle(bytes);
            OnAssetFinished();
        }

        private void OnCaseElementsDownloaded(CaseElementContainer caseElements)
        {
            _container.SetCaseElements(caseElements);
            OnAssetFinished();
        }

        private void OnGeoPositionDataDownloaded(ILocationData geoPositionData)
        {
            _container.SetGeoPositionData(geoPositionData);
            OnAssetFinished();
        }

        private void OnAssetFinished()
        {
            _downloadedItems++;
            // Progress is the share of finished items. A geopositional case has 4 items and
            // reports 0.25, 0.5, 0.75 and 1. A plain case has 2 items and reports 0.5 and 1.
            var progress = (float) _downloadedItems / _itemsToDownload;
            _onProgress(progress);
            // A failed bundle still counts as finished, because BundleLoader then passes an empty
            // array. Reaching this branch therefore does not mean every asset arrived.
            if (_downloadedItems == _itemsToDownload)
            {
                _caseToLoad.SetAssetContainer(_container);
                _callback();
            }
        }
    }
}
