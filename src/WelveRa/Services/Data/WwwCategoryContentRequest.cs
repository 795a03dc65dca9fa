using System;
using System.Collections.Generic;
using WelveRa.DataModel;

namespace WelveRa.Services.Data
{
    /// <summary>
    /// Builds categories from manifests with their thumbnails read from a local root folder
    /// (root + manifest Path + "Thumbnail.jpg"). Calls back once, also for an empty list.
    /// </summary>
    internal sealed class WwwCategoryContentRequest
    {
        private readonly string _rootDirectory;

        public WwwCategoryContentRequest(string rootDirectory)
        {
            _rootDirectory = rootDirectory;
        }

        public void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady)
        {
            var categories = manifests.ConvertAll(manifest => new Category(manifest));
            WwwCaseDescriptionRequest.LoadThumbnails(_rootDirectory, manifests.ConvertAll(manifest => manifest.Path), (i, sprite) => categories[i].SetSprite(sprite),
                onProgress, () => onCategoryContentReady(categories.ConvertAll<ICategory>(category => category)));
        }
    }
}
