/*
 * Loads one category's manifest and then checks whether the category holds any cases.
 * StartDownload fetches Manifest.json from the given path. OnManifestDownloaded stores the
 * manifest and lists the objects under its cases folder. OnCasesFound sets IsEmpty from that
 * listing and then hands the manifest to the callback.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using WelveRa.DataModel;

namespace WelveRa.Backend.Loaders
{
    public class CategoryManifestRequest
    {
        private readonly IAmazonS3 _amazonClient;
        private readonly string _bucketName;
        private readonly string _categoryPath;
        private readonly System.Action<CategoryManifest> _onFinishedCallback;
        private CategoryManifest _loadedManifest;

        public CategoryManifestRequest(IAmazonS3 amazonClient, string bucketName, string categoryPath, System.Action<CategoryManifest> onFinishedCallback)
        {
            _amazonClient = amazonClient;
            _bucketName = bucketName;
            _categoryPath = categoryPath;
            _onFinishedCallback = onFinishedCallback;
            
        }

        public void StartDownload()
        {
            DownloadUtil.LoadJsonFile<CategoryManifest>(_amazonClient, _bucketName, _categoryPath, "Manifest.json", OnManifestDownloaded);
        }

        private void OnManifestDownloaded(CategoryManifest manifest)
        {
            // A folder without a manifest is handed on as null, for the caller to leave out.
            if (manifest == null)
            {
                _onFinishedCallback(null);
                return;
            }

            _loadedManifest = manifest;
            // With "/" as the delimiter, S3 groups keys by their next path segment, so
            // CommonPrefixes lists the direct subfolders. The prefix is built from manifest.Path,
            // not from _categoryPath.
            var request = new ListObjectsRequest()
            {
                BucketName = _bucketName,
                Prefix = manifest.Path + Locations.CasesDirectory,
                Delimiter = "/",
            };

            var asyncOptions = new AsyncOptions {ExecuteCallbackOnMainThread = true};

            _amazonClient.ListObjectsAsync(request, OnCasesFound, asyncOptions);
        }

        private void OnCasesFound(AmazonServiceResult<ListObjectsRequest, ListObjectsResponse> responseObject)
        {
            // A failed listing with a null response is treated like a folder with no subfolders,
            // so the category is marked empty.
            if (responseObject.Response != null && responseObject.Response.CommonPrefixes.Count > 0)
            {
                _loadedManifest.IsEmpty = false;
            }
            else
            {
                _loadedManifest.IsEmpty = true;
            }
            _onFinishedCallback(_loadedManifest);
        }
    }
}
