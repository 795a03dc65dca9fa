/*
 * Turns category manifests into Category objects that carry thumbnail sprites. GetCategoryContent
 * resets earlier state, stores each Category under its thumbnail key and issues one asynchronous
 * request per manifest. Replies are delivered to Callback on the main thread. Callback counts
 * every reply, reports the fraction received and, on the last one, copies all categories into one
 * list for the caller.
 */
using System.Collections.Generic;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using WelveRa.DataModel;
using UnityEngine;

namespace WelveRa.Backend.Loaders
{
    /// <summary>
    /// Loads a thumbnail per category manifest, keyed by its S3 object key, and reports all
    /// categories once each response has arrived.
    /// </summary>
    public sealed class CategoryDescriptionLoader
    {
        private readonly IAmazonS3 _amazonS3Client;
        private readonly string _bucketName;
        /// <summary>
        /// Counts every reply, successful or not, because completion is detected by comparing this
        /// count with the number of stored categories.
        /// </summary>
        private int _categoryCount;
        private readonly Dictionary<string, Category> _categories = new Dictionary<string, Category>();
        private System.Action<float> _onProgress;
        private System.Action<List<ICategory>> _onCategoryContentReady;
        /// <summary>
        /// This list is handed to the caller by reference and cleared again by Reset. Its contents
        /// therefore last only until the next GetCategoryContent call.
        /// </summary>
        private readonly List<ICategory> _iCategories = new List<ICategory>();

        public CategoryDescriptionLoader(string bucketName)
        {
            _amazonS3Client = S3ClientBuilder.Build();
            _bucketName = bucketName;
        }

        public void GetCategoryContent(List<CategoryManifest> manifests, System.Action<float> onProgress, System.Action<List<ICategory>> onCategoryContentReady)
        {
            Reset();
            _onProgress = onProgress;
            _onCategoryContentReady = onCategoryContentReady;

            // If manifests is empty, no request goes out and onCategoryContentReady is not
            // invoked.
            foreach (var manifest in manifests)
            {
                var path = manifest.Path + "Thumbnail.jpg";
                var newCategory = new Category(manifest);
                // Adding a path that is already present throws, so each manifest needs a distinct
                // Path.
                _categories.Add(path, newCategory);

                var request = new GetObjectRequest
                {
                    BucketName = _bucketName,
                    Key = path,
                };

                var asyncOptions = new AsyncOptions {ExecuteCallbackOnMainThread = true};

                _amazonS3Client.GetObjectAsync(request, Callback, asyncOptions);
            }
        }

        private void Callback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject)
        {
            GetObjectResponse response = responseObject.Response;

            // A failed thumbnail is still counted, and its category is reported without a sprite.
            if (response == null)
            {
                Debug.LogError("Request failed. no response");
            }
            else if (response.ResponseStream == null)
            {
                Debug.LogError("No thumbnail found. Path: "+response.Key);
            }
            else if (_categories.TryGetValue(response.Key, out var currentCategory))
            {
                // The lookup uses the key S3 returns with the reply. A key that is not in the
                // dictionary still advances the count and leaves the sprite unset.
                currentCategory.SetSprite(DownloadUtil.MakeSpriteFromStream(response.ResponseStream));
            }

            _categoryCount++;
            // The share of thumbnails arrived, e.g. 5 categories after 3 arrive give 0.6.
            var progress = (float) _categoryCount / _categories.Count;
            _onProgress(progress);
            
            if (_categoryCount == _categories.Count)
            {
                foreach (var category in _categories.Values)
                {
                    _iCategories.Add(category);
                }
                // This is sent after the loop even though the last computed progress already
                // equals 1.
                _onProgress(1f);
                _onCategoryContentReady(_iCategories);
            }
        }

        private void Reset()
        {
            _categoryCount = 0;
            _categories.Clear();
            _iCategories.Clear();
        }
    }
}
