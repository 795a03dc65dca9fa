/*
 * Maps cases and categories to folders under the cache directory, and to the thumbnail file inside
 * each folder. Every directory getter creates its folder before returning, so callers, including
 * the thumbnail getters, can write into the returned path at once.
 */
using System.IO;
using WelveRa.DataModel;

namespace WelveRa.Services.Data {
    public static class CachePaths {

        /// <summary>
        /// Reads the manifest from the case and defers to the manifest overload, so both overloads
        /// give the same folder.
        /// </summary>
        public static string GetCaseDirectoryPath(ICase @case) {
            return GetCaseDirectoryPath(@case.GetManifest());
        }

        public static string GetCaseDirectoryPath(CaseManifest manifest) {
            // Plain concatenation, not Path.Combine: the cache directory ends in a separator and
            // manifest.Path is relative to it.
            string casePath = Locations.GetCacheDirectory() + manifest.Path;

            // CreateDirectory does nothing when the folder already exists, so calling this getter
            // repeatedly is harmless.
            System.IO.Directory.CreateDirectory(casePath);

            return casePath;
        }

        public static string GetCategoryDirectoryPath(ICategory category) {
            return GetCategoryDirectoryPath(category.GetManifest());
        }

        public static string GetCategoryDirectoryPath(CategoryManifest manifest) {
            string categoryPath = Locations.GetCacheDirectory() + manifest.Path;

            System.IO.Directory.CreateDirectory(categoryPath);

            return categoryPath;
        }

        public static string GetThumbnailFilePath(ICategory category) {
            string categoryDir = GetCategoryDirectoryPath(category);

            // Only the folder is guaranteed to exist here; the thumbnail file itself is not
            // created.
            return Path.Combine(categoryDir, "Thumbnail.jpg");
        }

        public static string GetThumbnailFilePath(ICase @case) {
            string caseDir = GetCaseDirectoryPath(@case);

            return Path.Combine(caseDir, "Thumbnail.jpg");
        }
    }
}
