/*
 * Serves data from the local cache and writes to it. Manifest reads go through ManifestDiskLoader,
 * and content reads use WWW requests rooted at the cache directory. Every add and delete is passed
 * straight to CacheDataSaver. The class holds no state, and each content call builds a fresh
 * request object, so separate calls share nothing.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;

namespace WelveRa.Services.Data
{
    public sealed class CacheDataService : IDataLoader, IDataSaver
    {
        public void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            ManifestDiskLoader.GetCategoryManifests(onProgress, onCategoryManifestsReady);
        }

        public void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady)
        {
            // The same WWW request classes are pointed at the cache directory instead of another
            // source.
            var wwwCategoryContentRequest = new WwwCategoryContentRequest(Locations.GetCacheDirectory());
            wwwCategoryContentRequest.GetCategoryContent(manifests, onProgress, onCategoryContentReady);
        }

        public void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady)
        {
            ManifestDiskLoader.GetCaseManifests(category, onProgress, onCaseManifestsReady);
        }

        public void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady)
        {
            var wwwCaseDescriptionRequest = new WwwCaseDescriptionRequest(Locations.GetCacheDirectory(), true, false);
            wwwCaseDescriptionRequest.GetCaseDescriptionContent(manifests, onProgress, onCaseDescriptionsReady);
        }

        public void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady)
        {
            var wwwCaseContentRequest = new WwwCaseContentRequest(Locations.GetCacheDirectory(), @case);
            
            // The flag is false, so the request is not limited to the main model.
            const bool loadOnlyMainModel = false;
            wwwCaseContentRequest.GetCaseAssetContent(@case, onProgress, onCaseDataReady, loadOnlyMainModel);
        }

        public void AddCategory(ICategory category)
        {
            CacheDataSaver.AddCategory(category);
        }

        public void AddCase(ICase @case)
        {
            // Nothing is written unless the incoming manifest is newer than the cached one. When
            // it is written, the case folder is wiped first.
            CacheDataSaver.AddCase(@case);
        }

        public void AddCaseContent(ICase @case)
        {
            // Call this after AddCase, because a saving AddCase deletes the case folder and would
            // remove what is written here.
            CacheDataSaver.AddCaseContent(@case);
        }

        public void AddCaseMarker(ICase @case, string caseAssetFolder)
        {
            // Copies Marker.pdf only if the given asset folder has one. If it is missing, a
            // message is logged.
            CacheDataSaver.AddCaseMarker(@case, caseAssetFolder);
        }

        public void DeleteCategory(CategoryManifest categoryManifest)
        {
            CacheDataSaver.DeleteCategory(categoryManifest);
        }

        public void DeleteCase(CaseManifest caseManifest)
        {
            CacheDataSaver.DeleteCase(caseManifest);
        }

        public void DeleteAllCasesInCategory(CategoryManifest categoryManifest)
        {
            // Removes only the category's cases folder. The category's own manifest and thumbnail
            // stay.
            CacheDataSaver.DeleteAllCasesInCategory(categoryManifest);
        }
    }
}
