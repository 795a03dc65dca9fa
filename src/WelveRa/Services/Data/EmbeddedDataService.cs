/*
 * Serves categories and cases shipped in the app's StreamingAssets folder under an Embedded
 * subfolder. Category manifests are read from JSON at paths built from a fixed list of category
 * names. Any category without an entry in the EmbeddedCases table is then marked empty. Case
 * manifest paths come from that same table, keyed by category name. Content loading is handed to
 * the Www request types with the same folder prefix.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using WelveRa.Services.Data.Async;
using UnityEngine;

namespace WelveRa.Services.Data
{
    public class EmbeddedDataService : IDataLoader
    {
        // Constants
        private static readonly string[] EmbeddedCategories = {"Buildings","Energy", "Environment & Health", "Planning & Urban Design", "Transport", "Water"};
        /// <summary>
        /// Maps a category name to the folder names of its embedded cases; a category yields no
        /// case manifests unless its name is a key here.
        /// </summary>
        private static readonly Dictionary<string, string[]> EmbeddedCases = new Dictionary<string, string[]>();
        
        // members
        private readonly string _folderPrefix;
        
        // Constructor
        public EmbeddedDataService()
        {
            // Every path this class builds starts with this prefix, which ends in a slash so the
            // relative parts append directly.
            _folderPrefix = Application.streamingAssetsPath + "/Embedded/";
        }

        // ---------------- CATEGORIES ----------------

        /// <summary>
        /// Loads the manifests of the embedded categories
        /// </summary>
        public void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            string[] categoryPaths = new string[EmbeddedCategories.Length];
            for (int i = 0; i < EmbeddedCategories.Length; i++)
            {
                var category = EmbeddedCategories[i];
                // For the name Water the path is the prefix, then Locations.CategoriesDirectory,
                // then Water/Manifest.json; paths keep the order of EmbeddedCategories.
                categoryPaths[i] = _folderPrefix+Locations.CategoriesDirectory+category +"/Manifest.json";
            }

            AsyncJsonRequest<CategoryManifest> request = new AsyncJsonRequest<CategoryManifest>(onProgress);
            request.StartLoading(categoryPaths, list =>
            {
                // The loaded list passes through the post-process step before the caller receives
                // it.
                CategoryManifestsPostProcess(list, onCategoryManifestsReady);
            });
        }
        
        public void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady)
        {
            WwwCategoryContentRequest request = new WwwCategoryContentRequest(_folderPrefix);
            request.GetCategoryContent(manifests, onProgress, onCategoryContentReady);
        }

        // ---------------- CASES ----------------
        /// <summary>
        /// Gets all CaseManifests for the given category
        /// </summary>
        public void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady)
        {
            List<CaseManifest> emptyManifests = new List<CaseManifest>();

            // Categories without embedded cases return no manifests
            if (!EmbeddedCases.ContainsKey(category.Name))
            {
                // In this case the reply is synchronous, with full progress and an empty list.
                onProgress.Invoke(1);
                onCaseManifestsReady.Invoke(emptyManifests);
                return;
            }
            
            // Get cases in the given category
            string[] embeddedCases = EmbeddedCases[category.Name];
            string[] caseManifestPaths = new string[embeddedCases.Length];
            
            for (int i = 0; i < embeddedCases.Length; i++)
            {
                // Case folders sit under the category manifest's own Path rather than under the
                // fixed category name.
                caseManifestPaths[i] = _folderPrefix+category.GetManifest().Path+
                                       Locations.CasesDirectory + embeddedCases[i] +"/Manifest.json";
            }
            
            // Get manifests from paths
            AsyncJsonRequest<CaseManifest> request = new AsyncJsonRequest<CaseManifest>(onProgress);
            request.StartLoading(caseManifestPaths, onCaseManifestsReady);
        }
        /// <summary>
        /// Gets all CaseDescriptions for the given manifests
        /// </summary>
        public void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady)
        {
            WwwCaseDescriptionRequest request = new WwwCaseDescriptionRequest(_folderPrefix, false, true);
            request.GetCaseDescriptionContent(manifests, onProgress, onCaseDescriptionsReady);
        }
        public void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady)
        {
            WwwCaseContentRequest request = new WwwCaseContentRequest(_folderPrefix, @case);
            request.GetCaseAssetContent(@case, onProgress, onCaseDataReady, false);
        }

        private static void CategoryManifestsPostProcess(List<CategoryManifest> list, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            foreach (var manifest in list)
            {
                if (!EmbeddedCases.ContainsKey(manifest.Name))
                {
                    // Only this flag is changed; manifests whose names are in the table keep the
                    // IsEmpty value they were loaded with.
                    manifest.IsEmpty = true;
                }
            }
            
            onCategoryManifestsReady.Invoke(list);
        }
    }
}
