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
            var cases = new List<ICase>();
            var remaining = manifests.Count;
            if (remaining == 0)
            {
                onProgress(1f);
                onCaseDescriptionsReady(cases);
                return;
            }

            foreach (var manifest in manifests)
            {
                var @case = new Case(manifest, _isCached, _isEmbedded);
                cases.Add(@case);

                // One request per file, so a missing thumbnail cannot shift the others.
                new AsyncTexture2DRequest(progress => { }).StartLoading(_rootDirectory + manifest.Path + "Thumbnail.jpg", texture =>
                {
                    if (texture != null)
                    {
                        @case.SetSprite(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                    }

                    remaining--;
                    onProgress(1f - (float) remaining / manifests.Count);
                    if (remaining == 0)
                    {
                        onCaseDescriptionsReady(cases);
                    }
                });
            }
        }
    }
}
