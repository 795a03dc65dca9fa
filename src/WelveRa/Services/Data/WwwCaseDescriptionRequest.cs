using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using WelveRa.Services.Data.Async;
using UnityEngine;

namespace WelveRa.Services.Data
{
    /// <summary>
    /// Builds cases from manifests with their thumbnails read from a local root folder
    /// (root + manifest Path + "Thumbnail.jpg"). Calls back once, also for an empty list.
    /// </summary>
    internal sealed class WwwCaseDescriptionRequest
    {
        private readonly string _rootDirectory;
        private readonly bool _isCached;
        private readonly bool _isEmbedded;

        /// <summary>
        /// The flags are handed to every case built: read from the cache, or embedded in the app.
        /// </summary>
        public WwwCaseDescriptionRequest(string rootDirectory, bool isCached, bool isEmbedded)
        {
            _rootDirectory = rootDirectory;
            _isCached = isCached;
            _isEmbedded = isEmbedded;
        }

        public void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady)
        {
            var cases = manifests.ConvertAll(manifest => new Case(manifest, _isCached, _isEmbedded));
            LoadThumbnails(_rootDirectory, manifests.ConvertAll(manifest => manifest.Path), (i, sprite) => cases[i].SetSprite(sprite),
                onProgress, () => onCaseDescriptionsReady(cases.ConvertAll<ICase>(@case => @case)));
        }

        /// <summary>
        /// Reads root + path + "Thumbnail.jpg" for each path, hands each sprite found to onThumbnail
        /// with its index, and calls onReady once all are read, also for no paths.
        /// </summary>
        internal static void LoadThumbnails(string rootDirectory, List<string> paths, Action<int, Sprite> onThumbnail, Action<float> onProgress, Action onReady)
        {
            var remaining = paths.Count;
            if (remaining == 0)
            {
                onProgress(1f);
                onReady();
                return;
            }

            for (var i = 0; i < paths.Count; i++)
            {
                var index = i;
                // One request per file, so a missing thumbnail cannot shift the others.
                new AsyncTexture2DRequest(progress => { }).StartLoading(rootDirectory + paths[i] + "Thumbnail.jpg", texture =>
                {
                    if (texture != null)
                    {
                        onThumbnail(index, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                    }

                    remaining--;
                    onProgress(1f - (float) remaining / paths.Count);
                    if (remaining == 0)
                    {
                        onReady();
                    }
                });
            }
        }
    }
}
