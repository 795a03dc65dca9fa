using System;
using System.Collections.Generic;

namespace WelveRa.DataModel
{
    /// <summary>
    /// A service that loads cases and categories from offline or online sources.
    /// </summary>
    public interface IDataLoader
    {
        /// <summary>
        /// Attempts to load Manifest files from offline sources, and if that fails - from online sources.
        /// </summary>
        /// <param name="onProgress">Callback with progress information.</param>
        /// <param name="onCategoryManifestsReady">Callback with an enumerator containing the manifests.</param>
        void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady);

        /// <summary>
        /// Attempts to load content for categories from the offline sources.
        /// </summary>
        /// <param name="manifests">Manifest files to retrieve the content with.</param>
        /// <param name="onProgress">Progress callback with value between 0 and 1.</param>
        /// <param name="onCategoryContentReady">Callback invoked when all content has been received.</param>
        void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady);

        /// <summary>
        /// Attempts to load Manifest files from offline or online sources.
        /// </summary>
        /// <param name="category">The category to get cases from.</param>
        /// <param name="onProgress">Callback with progress information.</param>
        /// <param name="onCaseManifestsReady">Progress callback with an action containing the manifests.</param>
        void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady);

        /// <summary>
        /// Attempts to load Case content from the offline sources.
        /// </summary>
        /// <param name="manifests">Manifest files to retrieve the content with.</param>
        /// <param name="onProgress">Progress callback with value between 0 and 1.</param>
        /// <param name="onCaseDescriptionsReady">Callback invoked when all content has been received.</param>
        void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady);

        /// <summary>
        /// Fetches case asset content from local or online sources.
        /// </summary>
        /// <param name="case">The case to fetch assets for.</param>
        /// <param name="onProgress">Progress callback.</param>
        /// <param name="onCaseDataReady">Callback for when case data is ready.</param>
        void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady);
    }
}
