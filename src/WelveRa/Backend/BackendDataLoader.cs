/*
 * Serves category, case, asset and mail data from the live S3 bucket. Each public method creates a
 * new loader bound to the bucket name and passes its callbacks through unchanged. Every data
 * method except the mail template and the marker URL checks connectivity first. When the device is
 * offline, that check reports progress 1 and completes with an empty list, or with the plain
 * callback for case assets, so callers always get an answer and the loader is never created.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using System;
using System.Collections.Generic;

using WelveRa.Backend.Loaders;
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.UI;




namespace WelveRa.Backend {
    public class BackendDataLoader : IDataLoader, IMailDataService {
        /// <summary>
        /// Built at compile time from the live bucket name, so it always points at the live bucket;
        /// only GetCaseMarkerUrl uses it.
        /// </summary>
        const string BUCKET_URL = "https://s3.eu-central-1.amazonaws.com/" + S3Consts.BUCKET_NAME_LIVE + "/";
        const string NO_INTERNET_ERROR = "No internet Connection. Returning empty.";
        readonly string _bucketName;
      
        public BackendDataLoader() {
            _bucketName = S3Consts.BUCKET_NAME_LIVE;
            Debug.Log("[BackendDataLoader] Using LIVE S3 Bucket: " + _bucketName);
        }

        public void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady) {
           
            // The check blocks the calling thread until the probe request returns or fails, and it
            // runs again for every call.
            if (!CheckInternet("GetCategoryManifests", onProgress, onCategoryManifestsReady)) {
                return;
            }
         
            var mainManifestLoader = new ManifestDownloader(_bucketName);
            mainManifestLoader.GetCategoryManifests(onProgress, onCategoryManifestsReady);
        }

        public void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady) {
            if (!CheckInternet("GetCategoryContent", onProgress, onCategoryContentReady)) {
                return;
            }
          
            var categoryDescriptionLoader = new CategoryDescriptionLoader(_bucketName);
            categoryDescriptionLoader.GetCategoryContent(manifests, onProgress, onCategoryContentReady);
        }
        
        public void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady) {
            if (!CheckInternet("GetCaseManifests", onProgress, onCaseManifestsReady)) {
                return;
            }
            
            var manifestLoader = new ManifestDownloader(_bucketName);
            manifestLoader.GetCaseManifests(category, onProgress, onCaseManifestsReady);
        }

        public void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady) {
            if (!CheckInternet("GetCaseDescriptionContent", onProgress, onCaseDescriptionsReady)) {
                return;
            }

            var caseDescriptionLoader = new CaseDescriptionLoader(_bucketName);
            caseDescriptionLoader.GetCaseDescriptionContent(manifests, onProgress, onCaseDescriptionsReady);
        }

        public void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady) {
            if (!CheckInternet("GetCaseAssetContent", onProgress, onCaseDataReady)) {
                return;
            }
            var caseAssetDownloader = new CaseAssetDownloader(_bucketName);
            caseAssetDownloader.DownloadAssets(@case, onProgress, onCaseDataReady);
        }

        public void GetMailHtmlTemplate(Action<string> onHtmlTemplateReady) {
            // No connectivity check here, so offline behaviour depends entirely on the mail
            // template downloader.
            var mailTemplateDownloader = new MailTemplateDownloader(_bucketName);
            mailTemplateDownloader.GetMailHtmlTemplate(onHtmlTemplateReady);
        }


        public void GetCaseMarkerUrl(string casePath, Action<string> onCaseMarkerUrlReady) {
            // Nothing is inserted between the parts and no request is made: casePath
            // "cases/heart/" yields the bucket URL followed by "cases/heart/Marker.pdf", so
            // casePath must end with "/".
            string markerUrl = BUCKET_URL + casePath + "Marker.pdf";
            onCaseMarkerUrlReady.Invoke(markerUrl);
        }

        /// <summary>
        /// Offline fallback for callbacks that expect a list: it logs with the class and method
        /// name, sets progress to 1, hands over an empty List&lt;T&gt; and returns false so the
        /// caller stops.
        /// </summary>
        private bool CheckInternet<T>(string method, Action<float> onProgress, Action<List<T>> callback) {
            if (DownloadUtil.CheckInternetConnection()) {
                return true;
            }

            Debug.LogWarning( GetType().Name + "." + method + ": " + NO_INTERNET_ERROR);
            onProgress.Invoke(1);
            callback.Invoke(new List<T>());
            return false;
        }

        /// <summary>
        /// Same fallback for callbacks without a value, used for case asset downloads.
        /// </summary>
        private bool CheckInternet(string method, Action<float> onProgress, Action callback) {
            if (DownloadUtil.CheckInternetConnection()) {
                return true;
            }

            Debug.LogWarning(GetType().Name + "." + method + ": " + NO_INTERNET_ERROR);
            onProgress.Invoke(1);
            callback.Invoke();
            return false;
        }
    }
}
