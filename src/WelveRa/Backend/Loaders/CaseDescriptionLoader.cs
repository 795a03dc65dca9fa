/*
 * Builds a Case for each manifest and attaches a thumbnail sprite to it. GetCaseDescriptionContent
 * clears earlier state, registers each case under the key of its thumbnail and starts one request
 * per manifest. Callback runs on the main thread for each reply. It counts the reply, reports
 * progress and, when the count matches the number of registered cases, passes all of them to the
 * caller in one list.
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
    /// Loads a thumbnail per case manifest, keyed by its S3 object key, and reports the cases once
    /// every thumbnail response has arrived.
    /// </summary>
    public sealed class CaseDescriptionLoader
    {
        private readonly IAmazonS3 _amazonS3Client;
        private readonly string _bucketName;
        /// <summary>
        /// Counts replies handled so far, failed ones included. It is compared with _cases.Count to
        /// detect the last reply.
        /// </summary>
        private int _caseCount;
        private readonly Dictionary<string, Case> _cases = new Dictionary<string, Case>();
        private System.Action<float> _onProgress;
        private System.Action<List<ICase>> _onCaseContentReady;
        private readonly List<ICase> _iCases = new List<ICase>();

        public CaseDescriptionLoader(string bucketName)
        {
            _amazonS3Client = S3ClientBuilder.Build();
            _bucketName = bucketName;
        }

        public void GetCaseDescriptionContent(List<CaseManifest> manifests, System.Action<float> onProgress, System.Action<List<ICase>> onCaseContentReady)
        {
            // Reset also clears the shared _iCases list, so a list handed out by an earlier call
            // is emptied by the next one.
            Reset();
            _onProgress = onProgress;
            _onCaseContentReady = onCaseContentReady;

            // An empty manifest list starts no request, so onCaseContentReady is never called for
            // it.
            foreach (var manifest in manifests)
            {
                var path = manifest.Path + "Thumbnail.jpg";
                var newCase = new Case(manifest, false, false);
                // Dictionary.Add throws on a repeated key, so two manifests with the same Path
                // stop the loop with an ArgumentException.
                _cases.Add(path, newCase);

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

            // A failed thumbnail is still counted, and its case is reported without a sprite.
            if (response == null)
            {
                Debug.LogError("Request failed. no response");
            }
            else if (response.ResponseStream == null)
            {
                Debug.LogError("No thumbnail found. Path: "+response.Key);
            }
            else if (_cases.TryGetValue(response.Key, out var currentCase))
            {
                // The reply is matched to its case through the key S3 returns, which must equal
                // the key requested. A reply whose key is not found is still counted but sets no
                // sprite.
                currentCase.SetSprite(DownloadUtil.MakeSpriteFromStream(response.ResponseStream));
            }

            _caseCount++;
            // The share of thumbnails arrived, e.g. 4 cases after 2 arrive give 0.5.
            var progress = (float) _caseCount / _cases.Count;
            _onProgress(progress);

            if (_caseCount == _cases.Count)
            {
                foreach (var loadedCase in _cases.Values)
                {
                    _iCases.Add(loadedCase);
                }
                // This repeats the last progress value, which is already exactly 1 here because
                // the count equals the total.
                _onProgress(1f);
                _onCaseContentReady(_iCases);
            }
        }

        private void Reset()
        {
            _caseCount = 0;
            _cases.Clear();
            _iCases.Clear();
        }
    }
}
