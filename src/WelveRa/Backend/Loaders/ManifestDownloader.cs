/*
 * Loads the manifests of the category folders, or of the case folders under one category, from an
 * S3 bucket. A listing request with a slash delimiter returns the folder prefixes directly under
 * the given prefix. Each folder's manifest is then fetched on the one client built in the
 * constructor: categories through CategoryManifestRequest and cases through
 * DownloadUtil.LoadJsonFile. Results are stored by folder index and progress is reported as each
 * one arrives. When every folder has answered, the ready callback receives the non-null manifests
 * in listing order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using WelveRa.DataModel;

namespace WelveRa.Backend.Loaders
{
    /// <summary>
    /// Lists the category or case folders in the bucket and loads the Manifest.json of each. The
    /// ready callback fires once, with an empty list when no folder is found.
    /// </summary>
    public sealed class ManifestDownloader
    {
        private const string MANIFEST_FILE_NAME = "Manifest.json";

        /// <summary>
        /// Built once per downloader and shared by the listing and every manifest request.
        /// </summary>
        private readonly IAmazonS3 _amazonS3Client;
        private readonly string _bucketName;

        public ManifestDownloader(string bucketName)
        {
            _amazonS3Client = S3ClientBuilder.Build();
            _bucketName = bucketName;
        }

        public void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            LoadManifests<CategoryManifest>(Locations.CategoriesDirectory,
                (folder, onLoaded) => new CategoryManifestRequest(_amazonS3Client, _bucketName, folder, onLoaded).StartDownload(),
                onProgress, onCategoryManifestsReady);
        }

        public void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady)
        {
            // Case folders sit under the category's own Path, so "Categories/Water/" plus "Cases/"
            // lists "Categories/Water/Cases/".
            LoadManifests<CaseManifest>(category.GetManifest().Path + Locations.CasesDirectory,
                (folder, onLoaded) => DownloadUtil.LoadJsonFile(_amazonS3Client, _bucketName, folder, MANIFEST_FILE_NAME, onLoaded),
                onProgress, onCaseManifestsReady);
        }

        /// <summary>
        /// Keeps the listing order and leaves out folders whose manifest is missing.
        /// </summary>
        private void LoadManifests<T>(string prefix, Action<string, Action<T>> loadManifest, Action<float> onProgress, Action<List<T>> onReady) where T : class
        {
            var request = new ListObjectsRequest
            {
                BucketName = _bucketName,
                Prefix = prefix,
                Delimiter = "/",
            };

            // Makes the listing callback, and with it the progress and ready calls made inside it,
            // run on Unity's main thread.
            var asyncOptions = new AsyncOptions {ExecuteCallbackOnMainThread = true};

            _amazonS3Client.ListObjectsAsync(request, responseObject =>
            {
                // A listing without a Response is treated like a folder with no subfolders.
                var folders = responseObject.Response == null ? new List<string>() : responseObject.Response.CommonPrefixes;
                if (folders.Count == 0)
                {
                    onProgress(1f);
                    onReady(new List<T>());
                    return;
                }

                // Each result goes into its folder's slot, so the final list keeps listing order
                // whatever order the downloads finish in.
                var manifests = new T[folders.Count];
                var remaining = folders.Count;
                for (int i = 0; i < folders.Count; i++)
                {
                    // A copy of i for the closure; in a for loop every lambda would otherwise
                    // share the one variable and see its final value.
                    var index = i;
                    loadManifest(folders[i], manifest =>
                    {
                        manifests[index] = manifest;
                        remaining--;
                        // Fraction done: with 4 folders, the first arrival leaves remaining at 3,
                        // giving 1 - 3/4 = 0.25; the last gives 1.
                        onProgress(1f - (float) remaining / manifests.Length);
                        if (remaining == 0)
                        {
                            // Null slots, from folders whose manifest did not load, are dropped
                            // here.
                            onReady(manifests.Where(m => m != null).ToList());
                        }
                    });
                }
            }, asyncOptions);
        }
    }
}
