/*
 * Wraps another IDataLoader and logs each call before passing it on. Every method writes the
 * runtime type name and the method name to the Unity console, then forwards the same arguments and
 * callbacks unchanged to the wrapped loader. Results and progress therefore arrive exactly as the
 * wrapped loader produces them.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using UnityEngine;

namespace WelveRa.Services.Data
{
    public class DebugDataLoader : IDataLoader
    {
        // members
        private readonly IDataLoader _dataLoader;
        
        // Constructor
        public DebugDataLoader(IDataLoader dataLoader)
        {
            // The wrapped loader does all the work; because GetType() is used, a subclass of this
            // wrapper logs under its own name.
            _dataLoader = dataLoader;
        }

        public void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            Debug.Log(GetType().Name + ".GetCategoryManifests()");
            _dataLoader.GetCategoryManifests(onProgress, onCategoryManifestsReady);
        }

        public void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady)
        {
            Debug.Log(GetType().Name + ".GetCategoryContent()");
            _dataLoader.GetCategoryContent(manifests, onProgress, onCategoryContentReady);
        }

        public void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady)
        {
            Debug.Log(GetType().Name + ".GetCaseManifests()");
            _dataLoader.GetCaseManifests(category, onProgress, onCaseManifestsReady);
        }

        public void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady)
        {
            Debug.Log(GetType().Name + ".GetCaseDescriptionContent()");
            _dataLoader.GetCaseDescriptionContent(manifests, onProgress, onCaseDescriptionsReady);
        }

        public void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady)
        {
            Debug.Log(GetType().Name + ".GetCaseAssetContent()");
            _dataLoader.GetCaseAssetContent(@case, onProgress, onCaseDataReady);
        }
    }
}
