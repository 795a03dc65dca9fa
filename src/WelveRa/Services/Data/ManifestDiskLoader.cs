/*
 * Finds, reads and writes the Manifest.json files of the disk cache, one per category or case
 * folder. The two path getters take each folder from CachePaths, and the save methods write to
 * those same paths. The two list loaders build their folder from Locations instead: the cache
 * directory plus the categories folder, or plus the category's manifest Path and the cases folder.
 * Both go through LoadManifests, which runs synchronously, so progress jumps straight to 1 and the
 * ready callback fires before the call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelveRa.DataModel;
using UnityEngine;

namespace WelveRa.Services.Data
{
    /// <summary>
    /// Reads and writes the Manifest.json files of the disk cache, in the folders CachePaths gives:
    /// cache root + manifest Path.
    /// </summary>
    internal static class ManifestDiskLoader
    {
        /// <summary>
        /// File name looked up in every category and case folder, both when saving and when
        /// listing.
        /// </summary>
        private const string MANIFEST_FILE_NAME = "Manifest.json";

        public static string GetManifestFilePath(ICategory category)
        {
            return Path.Combine(CachePaths.GetCategoryDirectoryPath(category), MANIFEST_FILE_NAME);
        }

        public static string GetManifestFilePath(ICase @case)
        {
            return Path.Combine(CachePaths.GetCaseDirectoryPath(@case), MANIFEST_FILE_NAME);
        }

        public static CategoryManifest LoadCategoryManifestFromDisk(string path)
        {
            return JsonUtility.FromJson<CategoryManifest>(File.ReadAllText(path));
        }

        public static CaseManifest LoadCaseManifestFromDisk(string path)
        {
            return JsonUtility.FromJson<CaseManifest>(File.ReadAllText(path));
        }

        public static void SaveManifestToDisk(ICategory category)
        {
            // The second ToJson argument turns on pretty printing, so the saved file is indented
            // JSON.
            File.WriteAllText(GetManifestFilePath(category), JsonUtility.ToJson(category.GetManifest(), true));
        }

        /// <summary>
        /// Recreates the case folder if it was just deleted.
        /// </summary>
        public static void SaveManifestToDisk(ICase @case)
        {
            File.WriteAllText(GetManifestFilePath(@case), JsonUtility.ToJson(@case.GetManifest(), true));
        }

        public static void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            // Plain string concatenation, not Path.Combine, so each part must bring its own
            // separators.
            var manifests = LoadManifests<CategoryManifest>(Locations.GetCacheDirectory() + Locations.CategoriesDirectory);
            onProgress(1f);
            onCategoryManifestsReady(manifests);
        }

        public static void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady)
        {
            // The case list sits under the category's own folder, found through the category
            // manifest's Path.
            var manifests = LoadManifests<CaseManifest>(Locations.GetCacheDirectory() + category.GetManifest().Path + Locations.CasesDirectory);
            onProgress(1f);
            onCaseManifestsReady(manifests);
        }

        /// <summary>
        /// Reads the manifest of every sub folder that has one; a missing folder gives an empty list.
        /// </summary>
        private static List<T> LoadManifests<T>(string directory)
        {
            var manifests = new List<T>();
            if (!Directory.Exists(directory))
            {
                return manifests;
            }

            var folders = Directory.GetDirectories(directory);
            // Ordinal sort makes the list order independent of how the file system enumerates
            // folders; for example "Zoo" comes before "apple" because uppercase letters sort
            // first.
            Array.Sort(folders, StringComparer.Ordinal);
            foreach (var folder in folders)
            {
                var path = Path.Combine(folder, MANIFEST_FILE_NAME);
                // A folder without a manifest is skipped, so the list can be shorter than the
                // folder count.
                if (File.Exists(path))
                {
                    manifests.Add(JsonUtility.FromJson<T>(File.ReadAllText(path)));
                }
            }
            return manifests;
        }
    }
}
