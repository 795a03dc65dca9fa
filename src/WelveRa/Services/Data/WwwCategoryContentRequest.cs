using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using WelveRa.Services.Data.Async;
using UnityEngine;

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
            var categories = new List<ICategory>();
            var remaining = manifests.Count;
            if (remaining == 0)
            {
                onProgress(1f);
                onCategoryContentReady(categories);
                return;
            }

            foreach (var manifest in manifests)
            {
                var category = new Category(manifest);
                categories.Add(category);

                // One request per file, so a missing thumbnail cannot shift the others.
                new AsyncTexture2DRequest(progress => { }).StartLoading(_rootDirectory + manifest.Path + "Thumbnail.jpg", texture =>
                {
                    if (texture != null)
                    {
                        category.SetSprite(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                    }

                    remaining--;
                    onProgress(1f - (float) remaining / manifests.Count);
                    if (remaining == 0)
                    {
                        onCategoryContentReady(categories);
                    }
                });
            }
        }
    }
}
