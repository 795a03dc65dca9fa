/*
 * Downloads one S3 object as a byte array and passes it to a callback supplied by the caller.
 * GetBundle stores that callback in a field and starts an asynchronous GetObject request. The
 * result arrives in Callback on the main thread, which reads the stream through DownloadUtil and
 * invokes the stored callback. A failed download reaches the caller as an empty array.
 */
using System;
using System.IO;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine;

namespace WelveRa.Backend.Loaders
{
    public sealed class BundleLoader
    {
        private readonly IAmazonS3 _amazonS3Client;
        private readonly string _bucketName;
        /// <summary>
        /// Every GetBundle call overwrites this field, so one instance serves one request at a
        /// time. If a second call comes before the first answer, both results go to the newer
        /// callback.
        /// </summary>
        private Action<byte[]> _bundleReady;

        public BundleLoader(IAmazonS3 amazonS3Client, string bucketName)
        {
            _amazonS3Client = amazonS3Client;
            _bucketName = bucketName;
        }

        public void GetBundle(string objectKey, Action<byte[]> onBundleReady, string relativePath  = "")
        {
            _bundleReady = onBundleReady;

            // The prefix is joined without a separator, so it must already end with one. The
            // default empty prefix leaves the key unchanged.
            var objectKeyPath = relativePath + objectKey;

            var request = new GetObjectRequest
            {
                BucketName = _bucketName,
                Key = objectKeyPath,
            };

            var asyncOptions = new AsyncOptions {ExecuteCallbackOnMainThread = true};

            // Only exceptions thrown while the request is being started are caught here. In that
            // case the error is logged and onBundleReady is never called.
            try
            {
                _amazonS3Client.GetObjectAsync(request, Callback, asyncOptions);
            }
            catch (AmazonS3Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        private void Callback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObject)
        {
            GetObjectResponse response = responseObject.Response;


            if (response == null)
            {
                Debug.LogError("Request failed. no response for key: " + responseObject.Request.Key);
                // Failure is marked by an empty array, not by null, so callers must check the
                // length to tell a failed download apart.
                _bundleReady(new byte[0]);
                return;
            }

            if (response.ResponseStream == null)
            {
                Debug.LogError("No thumbnail found. Path: "+response.Key);
                _bundleReady(new byte[0]);
                return;
            }

            // The using block disposes the response stream once DownloadUtil has read it into the
            // array passed on.
            using (var stream = response.ResponseStream)
            {
                var bytes = DownloadUtil.ReadStream(stream);
                _bundleReady(bytes);
            }
        }
    }
}
