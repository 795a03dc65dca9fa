/*
 * Shared helpers for the S3 loaders. They read response streams into textures and sprites, find
 * and fetch the first object in a folder whose key ends with a given suffix, parse JSON into a
 * type, check whether a key prefix exists, and probe connectivity. LoadJsonFile builds on
 * LoadFile, and LoadFile chains two async S3 calls, first a listing and then a download of the
 * matching key. Failures are reported by passing null or default values to the callbacks rather
 * than by throwing.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using System;
using System.IO;
using System.Net;
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.UI;




namespace WelveRa.Backend {
    public static class DownloadUtil {
        public static string ConnectivityCheckUrl = "http://www.google.com";
        public static byte[] ReadStream(Stream responseStream) {
            // Copies in 16 KB chunks until Read returns 0, so the whole body ends up in memory; a
            // 40 KB stream takes three reads plus the final empty one.
            var buffer = new byte[16 * 1024];
            using (var memoryStream = new MemoryStream()) {
                int bytesRead;
                while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                    memoryStream.Write(buffer, 0, bytesRead);
                }

                return memoryStream.ToArray();
            }
        }

        public static Sprite MakeSpriteFromStream(Stream stream) {
            Texture2D texture2d = MakeTexture2DFromStream(stream);
            // The sprite covers the full texture with its pivot at the centre.
            return Sprite.Create(
                texture2d,
                new Rect(0, 0, texture2d.width, texture2d.height),
                new Vector2(0.5f, 0.5f)
            );
        }

        public static Texture2D MakeTexture2DFromStream(Stream stream) {
            // The using block disposes the stream passed in, so callers must not use it
            // afterwards.
            using (Stream responseStream = stream) {
                byte[] data = ReadStream(responseStream);
                // Starts as a 1x1 texture without mipmaps; LoadImage replaces the size and pixels
                // with the decoded PNG or JPG data.
                Texture2D texture2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                texture2d.LoadImage(data);
                return texture2d;
            }
        }

        /// <summary>
        /// The fileName argument is passed to LoadFile as a key suffix. A missing listing, file or
        /// response stream yields default(TM), which is null for class types, so callbacks must
        /// handle null. Parsing uses JsonUtility, so TM must be a type it can fill.
        /// </summary>
        public static void LoadJsonFile<TM>(IAmazonS3 client, string bucketName, string pathToSearch, string fileName, Action<TM> jsonLoadedCallback) {
            LoadFile(client, bucketName, pathToSearch, fileName, response => {
                if (response == null || response.ResponseStream == null) {
                    Debug.LogWarning("No \"" + fileName + "\" file found in: " + pathToSearch);
                    jsonLoadedCallback.Invoke(default(TM));
                    return;
                }

                string result;
                using (StreamReader reader = new StreamReader(response.ResponseStream)) {
                    result = reader.ReadToEnd();
                }

                jsonLoadedCallback.Invoke(JsonUtility.FromJson<TM>(result));
            });
        }

        public static void LoadFile(IAmazonS3 client, string bucketName, string pathToSearch, string fileExtension, Action<GetObjectResponse> fileLoadedCallback) {
            ListObjectsRequest listObjectsRequest = new ListObjectsRequest() {
                BucketName = bucketName,
                Prefix = pathToSearch,
                Delimiter = "/",
            };

            client.ListObjectsAsync(listObjectsRequest, callback => {
                if (callback.Response == null) {
                    Debug.LogWarning("Listing " + pathToSearch + " failed: " + callback.Exception.Message);
                    fileLoadedCallback.Invoke(null);
                    return;
                }

                S3Object s3Object = null;
                foreach (S3Object item in callback.Response.S3Objects) {
                    // The first key in listing order that ends with the suffix wins, so with
                    // "a.json" and "b.json" present, the suffix ".json" picks "a.json".
                    if (item.Key.EndsWith(fileExtension)) {
                        s3Object = item;
                        break;
                    }
                }

                if (s3Object == null) {
                    Debug.LogWarning("No file ending in '" + fileExtension + "' exists in " + pathToSearch);
                    fileLoadedCallback.Invoke(null);
                    return;
                }

                var getObjectRequest = new GetObjectRequest {
                    BucketName = bucketName,
                    Key = s3Object.Key
                };

                client.GetObjectAsync(getObjectRequest, responseObject => {
                    // The download response is passed on as is; LoadJsonFile treats a null
                    // response or stream as "not found".
                    fileLoadedCallback.Invoke(responseObject.Response);
                });
            });
        }

        public static void FileExists(IAmazonS3 amazonS3Client, string bucketName, string filePath, Action<bool> onResult) {
            var listObjectsRequest = new ListObjectsRequest() {
                BucketName = bucketName,
                Prefix = filePath,
            };
            // Only this helper asks for the callback on the main thread, so onResult can touch
            // Unity objects directly.
            var asyncOptions = new AsyncOptions { ExecuteCallbackOnMainThread = true };
            amazonS3Client.ListObjectsAsync(listObjectsRequest, response => {
                if (response == null || response.Response == null) {
                    onResult.Invoke(false);
                } else {
                    // This is a prefix match, so "cases/a" also counts as existing when only
                    // "cases/abc" is in the bucket.
                    onResult.Invoke(response.Response.S3Objects.Count > 0);
                }
            }, asyncOptions);
        }

        /// <summary>
        /// Blocks until the host at ConnectivityCheckUrl responds; any exception, including a timeout,
        /// counts as offline.
        /// </summary>
        public static bool CheckInternetConnection() {
            try {
                using (var client = new WebClient()) {
                    // Opening the response stream is enough to count as online; the body is never
                    // read.
                    using (var stream = client.OpenRead(ConnectivityCheckUrl)) {
                        return true;
                    }
                }
            } catch {
                return false;
            }
        }
    }
}
