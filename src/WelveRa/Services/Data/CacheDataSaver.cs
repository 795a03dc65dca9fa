/*
 * Writes downloaded categories and cases into a local disk cache and deletes them again. Adding a
 * category or case compares the incoming manifest with the cached one on disk and returns unless
 * the new one is newer. Otherwise it rewrites the manifest and the thumbnail PNG. Case content and
 * the marker PDF are written by separate calls into the case directory. AddCase wipes that
 * directory when it saves, so content written before it is lost. The delete methods log IO errors
 * instead of throwing them.
 */
using System;
using WelveRa.DataModel;
using WelveRa.DataModel.CaseElements;
using UnityEngine;
using System.IO;
using Object = UnityEngine.Object;

namespace WelveRa.Services.Data
{
    internal static class CacheDataSaver
    {
        /// <summary>
        /// Used as the prefix of error logs in the delete methods.
        /// </summary>
        private const string TYPE_NAME = "CacheDataSaver";

        public static void AddCategory(ICategory category)
        {
            var latestCategoryManifest = category.GetManifest();

            var categoryManifestFilePath = ManifestDiskLoader.GetManifestFilePath(category);
            // With no cached manifest file there is nothing to compare, so the category is always
            // saved.
            if (File.Exists(categoryManifestFilePath))
            {
                var cachedCategoryManifest = ManifestDiskLoader.LoadCategoryManifestFromDisk(categoryManifestFilePath);
                // An equal or older manifest leaves both the manifest and the thumbnail on disk
                // untouched.
                if (latestCategoryManifest.IsNewerThan(cachedCategoryManifest) == false)
                {
                    return;
                }
            }

            ManifestDiskLoader.SaveManifestToDisk(category);
            SaveThumbnailToDisk(category);
        }

        private static void SaveThumbnailToDisk(ICategory category)
        {
            var thumbnailPath = CachePaths.GetThumbnailFilePath(category);
            // A category without a sprite gives a null texture, which writes no file.
            var thumbnail = category.GetSprite()?.texture;
            
            SaveTextureToDisk(thumbnailPath, thumbnail);
        }

        private static void SaveTextureToDisk(String filePath, Texture2D texture)
        {
            // A thumbnail or image that failed to download leaves no file.
            if (texture == null)
            {
                return;
            }

            var bytes = texture.EncodeToPNG();
            // WriteAllBytes replaces any existing file at the path.
            File.WriteAllBytes(filePath, bytes);
        }

        public static void AddCase(ICase @case)
        {
            var caseManifest = @case.GetManifest();

            var caseManifestFilePath = ManifestDiskLoader.GetManifestFilePath(@case);
            if (File.Exists(caseManifestFilePath))
            {
                var cachedCaseManifest = ManifestDiskLoader.LoadCaseManifestFromDisk(caseManifestFilePath);
                if (caseManifest.IsNewerThan(cachedCaseManifest) == false)
                {
                    return;
                }
            }

            //Delete the current case to overwrite with the new one.
            var caseDir = CachePaths.GetCaseDirectoryPath(@case);
            // GetCaseDirectoryPath has just created the folder, so the delete finds it also on a
            // first-time add.
            Directory.Delete(caseDir, true);

            // The manifest is written after the directory delete; the save creates the folder
            // again.
            ManifestDiskLoader.SaveManifestToDisk(@case);
            SaveThumbnailToDisk(@case);
            // The flag is set only after a save. The early return for a manifest that is not newer
            // leaves it unchanged here.
            @case.SetIsCached(true);
        }

        private static void SaveThumbnailToDisk(ICase @case)
        {
            var thumbnailPath = CachePaths.GetThumbnailFilePath(@case);

            var thumbnail = @case.GetSprite()?.texture;
            SaveTextureToDisk(thumbnailPath, thumbnail);
        }

        public static void AddCaseContent(ICase @case)
        {
            var caseFiles = @case.GetAssetContainer();
            // Model file names are appended directly to this path, so it must end in a separator
            // for the files to land inside the case folder.
            var caseDirectoryFilePath = CachePaths.GetCaseDirectoryPath(@case);

            // Each part is written only when present, so a case without a geo model simply has no
            // such file.
            if (caseFiles.GetMainModelBytes() != null)
            {
                var filePath = caseDirectoryFilePath + Locations.GetPlatformDependentModelFileName();
                File.WriteAllBytes(filePath, caseFiles.GetMainModelBytes());
            }

            if (caseFiles.GetGeoModelBytes() != null)
            {
                var filePath = caseDirectoryFilePath + Locations.GetPlatformDependentGeoModelFileName();
                File.WriteAllBytes(filePath, caseFiles.GetGeoModelBytes());
            }

            SaveCaseElementsToDisk(@case, caseFiles.GetCaseElements());

            if (caseFiles.GetLocationData() != null)
            {
                // Unlike the model files, this path is built with Path.Combine.
                var locationDataFilePath = Path.Combine(CachePaths.GetCaseDirectoryPath(@case), "LocationData.json");
                SaveJsonFile(locationDataFilePath, caseFiles.GetLocationData());
            }
        }

        private static void SaveCaseElementsToDisk(ICase @case, CaseElementContainer elementContainer)
        {
            if (elementContainer == null)
            {
                return;
            }

            var caseDirectoryPath = CachePaths.GetCaseDirectoryPath(@case);
            var caseElementsDirectoryPath = Path.Combine(caseDirectoryPath, Locations.CaseElementsDirectory);

            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(caseElementsDirectoryPath);

            var infoElementsFilePath = Path.Combine(caseElementsDirectoryPath, "InfoElements.json");
            // Each list is wrapped in a container object because JsonUtility cannot serialize a
            // bare list or array as the top-level value.
            SaveJsonFile(infoElementsFilePath, new InfoElementContainer(elementContainer.InfoElements));

            var navigationElementsFilePath = Path.Combine(caseElementsDirectoryPath, "NavigationElements.json");
            SaveJsonFile(navigationElementsFilePath, new NavigationElementContainer(elementContainer.NavigationElements));
            
            var equirectangularElementsFilePath = Path.Combine(caseElementsDirectoryPath, "EquirectangularElements.json");
            SaveJsonFile(equirectangularElementsFilePath, new EquirectangularElementContainer(elementContainer.EquirectangularElements));

            // The images go in a subfolder of the element folder, after the three JSON files.
            SaveEquirectangularImagesToDisk(elementContainer, caseElementsDirectoryPath);
        }

        private static void SaveEquirectangularImagesToDisk(CaseElementContainer elementContainer,
                                                            string caseElementsDirectoryPath)
        {
            if (elementContainer.EquirectangularElements == null)
            {
                return;
            }
            
            var equirectangularImagesDirectoryPath = Path.Combine(caseElementsDirectoryPath, Locations.EquirectangularImageDirectory);
            Directory.CreateDirectory(equirectangularImagesDirectoryPath);

            foreach (var equirectangularElement in elementContainer.EquirectangularElements)
            {
                // The file name comes from the element, so two elements with the same name write
                // to the same file and the last one stays.
                var equirectangularImagePath = Path.Combine(equirectangularImagesDirectoryPath, equirectangularElement.GetFileName());
                
                var equirectangularImage = equirectangularElement.GetEquirectangularImage();
                // Elements without an image are skipped by SaveTextureToDisk.
                SaveTextureToDisk(equirectangularImagePath, equirectangularImage);
            }
        }

        public static void AddCaseMarker(ICase @case, string caseAssetFolder)
        {
            SaveMarkerToDisk(caseAssetFolder, CachePaths.GetCaseDirectoryPath(@case));
        }

        private static void SaveMarkerToDisk(string from, string to)
        {
            string markerName = "Marker.pdf";
            string fullPath = Path.Combine(from, markerName);
        
            if(File.Exists(fullPath))
            {
                // File.Copy without the overwrite flag throws if the case folder already holds a
                // Marker.pdf.
                File.Copy(fullPath, Path.Combine(to, markerName));
                return;
            }
            else
            {
                Debug.Log("Couldn't find Marker.pdf. Case will supply the universal marker when a users enters the project.");
            }
        }


        private static void SaveJsonFile(string path, object objectToSave)
        {
            if (objectToSave == null)
            {
                Debug.LogWarning("Can't save json object to path \"" + path + "\". Object is null");
                return;
            }
            
            // The second argument pretty-prints the JSON. WriteAllText replaces any existing file.
            var json = JsonUtility.ToJson(objectToSave, true);
            File.WriteAllText(path, json);
        }

        public static void DeleteCategory(CategoryManifest categoryManifest)
        {
            var categoryDirPath = CachePaths.GetCategoryDirectoryPath(categoryManifest);
          
            // A missing folder only logs a warning, so deleting twice is harmless.
            if (!Directory.Exists(categoryDirPath))
            {
                Debug.LogWarning("Trying to delete none-existing cached Category folder for " + categoryManifest.Name + " at path \"" + categoryDirPath + "\"");
                return;
            }

            // Only IOException is caught, and that includes DirectoryNotFoundException. An
            // UnauthorizedAccessException from the delete is not an IOException and propagates.
            try
            {
                Directory.Delete(categoryDirPath, true);
            }
            catch (IOException e)
            {
                Debug.LogError(TYPE_NAME + ".DeleteCategory: " + categoryManifest.Name + "\n" + e.Message + e.StackTrace);
            }
        }

        public static void DeleteCase(CaseManifest caseManifest)
        {
            var caseDirPath = CachePaths.GetCaseDirectoryPath(caseManifest);

            if (!Directory.Exists(caseDirPath))
            {
                Debug.LogWarning("Trying to delete none-existing cached Category folder for " + caseManifest.Name + " at path \"" + caseDirPath + "\"");
                return;
            }

            try
            {
                Debug.Log("Deleting " + caseDirPath);
                // The delete is recursive and removes the case's manifest, thumbnail, models and
                // elements together.
                Directory.Delete(caseDirPath, true);
            }
            catch (IOException e)
            {
                Debug.LogError(TYPE_NAME + ".DeleteCase: " + caseManifest.Name + "\n" + e.Message + e.StackTrace);
            }
        }

        public static void DeleteAllCasesInCategory(CategoryManifest categoryManifest)
        {
            // Unlike the other deletes there is no existence check; a missing folder throws a
            // DirectoryNotFoundException, which the IOException catch logs.
            var path = CachePaths.GetCategoryDirectoryPath(categoryManifest) + Locations.CasesDirectory;
            
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException e)
            {
                Debug.LogError(TYPE_NAME + ".DeleteAllCasesInCategory: " + categoryManifest.Name + "\n" + e.Message + e.StackTrace);
            }
        }
    }
}
