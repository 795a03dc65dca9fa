namespace WelveRa.DataModel
{
    /// <summary>
    /// A service for storing cases and categories in memory.
    /// </summary>
    public interface IDataSaver
    {
        /// <summary>
        /// Adds a category to the database of categories.
        /// </summary>
        /// <param name="category">The category to save.</param>
        void AddCategory(ICategory category);

        /// <summary>
        /// Adds a case to the database of cases.
        /// </summary>
        /// <param name="case">The case to save.</param>
        void AddCase(ICase @case);

        /// <summary>
        /// Adds case content to the embedded assets folder.
        /// </summary>
        /// <param name="case">The case to save content from.</param>
        void AddCaseContent(ICase @case);

        /// <summary>
        /// Adds case marker image to embedded assets folder.
        /// </summary>
        /// <param name="case">The case to save marker image from.</param>
        /// <param name="caseAssetFolder">The asset folder the case content has been stored in.</param>
        void AddCaseMarker(ICase @case, string caseAssetFolder);

        /// <summary>
        /// Deletes the category and its manifest from the databases and other locations on disk.
        /// </summary>
        /// <param name="categoryManifest">Manifest of the category to delete.</param>
        void DeleteCategory(CategoryManifest categoryManifest);

        /// <summary>
        /// Deletes all cases of the category and their manifests from the databases and other locations on disk.
        /// </summary>
        /// <param name="categoryManifest">Manifest of the category containing the cases to be deleted.</param>
        void DeleteAllCasesInCategory(CategoryManifest categoryManifest);

        /// <summary>
        /// Deletes the case and its manifest from the databases and other locations on disk.
        /// </summary>
        /// <param name="caseManifest">Manifest of the case to delete.</param>
        void DeleteCase(CaseManifest caseManifest);
    }
}
