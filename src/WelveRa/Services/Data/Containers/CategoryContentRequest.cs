/*
 * Assembles categories delivered by the backend, the cache and embedded content, then fills in
 * access and emptiness flags before reporting them. The caller registers each expected source with
 * IncrementCallbackCount and supplies the four manifest lists through the Add methods. Each
 * content callback appends its categories and lowers the counter; when the counter reaches zero,
 * those manifest lists are matched by name against the gathered categories. Backend categories are
 * also handed to the cache saver as they arrive.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;

namespace WelveRa.Services.Data.Containers {
    internal sealed class CategoryContentRequest {
        private readonly IDataSaver _cacheSaver;
        private int _categoryCallbackCount;
        private readonly Action<List<ICategory>> _onCategoryContentReady;
        private readonly Progress _progress;
        private readonly List<ICategory> _categories = new List<ICategory>();


        public CategoryContentRequest(IDataSaver cacheSaver, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady) {
            _cacheSaver = cacheSaver;
            _progress = new Progress(onProgress);
            _onCategoryContentReady = onCategoryContentReady;
        }

        /// <summary>
        /// The completion step in OnCategoryContentReady reads all four lists, so each must be set
        /// before the last content callback.
        /// </summary>
        public List<CategoryManifest> AccessCategoryManifests { get; private set; }
        public List<CategoryManifest> BackendCategoryManifests { get; private set; }
        public List<CategoryManifest> CacheCategoryManifests { get; private set; }
        public List<CategoryManifest> EmbeddedCategoryManifests { get; private set; }

        public void OnCacheProgress(float progress) {
            _progress.CacheProgress = progress;
        }

        public void OnBackendProgress(float progress) {
            _progress.BackendProgress = progress;
        }

        public void OnEmbeddedProgress(float progress) {
            _progress.EmbeddedProgress = progress;
        }

        public void IncrementCallbackCount() {
            _categoryCallbackCount++;
        }

        public void AddAccessCategoryManifests(List<CategoryManifest> manifests) {
            AccessCategoryManifests = manifests;
        }

        public void AddBackendCategoryManifests(List<CategoryManifest> manifests) {
            BackendCategoryManifests = manifests;
        }

        public void AddCachedCategoryManifests(List<CategoryManifest> manifests) {
            CacheCategoryManifests = manifests;
        }

        public void AddEmbeddedCategoryManifests(List<CategoryManifest> manifests) {
            EmbeddedCategoryManifests = manifests;
        }

        public void OnBackendCategoryContentReady(List<ICategory> categories) {
            foreach (var category in categories) {
                _cacheSaver.AddCategory(category);
            }

            _categories.AddRange(categories);

            OnCategoryContentReady();
        }

        public void OnCacheCategoryContentReady(List<ICategory> categories) {
            _categories.AddRange(categories);

            OnCategoryContentReady();
        }

        public void OnEmbeddedCategoryContentReady(List<ICategory> categories) {
            _categories.AddRange(categories);

            OnCategoryContentReady();
        }

        private void OnCategoryContentReady() {
            _categoryCallbackCount--;

            if (_categoryCallbackCount < 0) {
                throw new IndexOutOfRangeException(
                    "Received callback after expected amount of events have happened. Remember to call 'IncrementCallbackCount()' for every expected call, before initiating the first one.");
            }

            if (_categoryCallbackCount > 0) return;

            // For each access manifest, the first gathered category with the same name is granted
            // access and takes the access manifest's case list.
            foreach (var accessCategoryManifest in AccessCategoryManifests) {
                foreach (var category in _categories) {
                    if (category.Name == accessCategoryManifest.Name) {
                        category.GetManifest().HasAccess = true;
                        category.GetManifest().Cases = accessCategoryManifest.Cases;
                        break;
                    }
                }
            }

            // Test if empty
            foreach (var c in _categories) {
                var manifest = c.GetManifest();
                var isEmpty = true;

                CategoryManifest cache = null, access = null, embedded = null;

                // Each lookup keeps the first manifest whose name matches this category, or null
                // when none does.
                foreach (var m in CacheCategoryManifests) {
                    if (!m.Name.Equals(manifest.Name)) continue;

                    cache = m;
                    break;
                }

                foreach (var m in AccessCategoryManifests) {
                    if (!m.Name.Equals(manifest.Name)) continue;

                    access = m;
                    break;
                }

                foreach (var m in EmbeddedCategoryManifests) {
                    if (!m.Name.Equals(manifest.Name)) continue;

                    embedded = m;
                    break;
                }

                // Emptiness starts true, is taken from the cached manifest, narrowed by the
                // embedded one, and forced to false when an access manifest lists cases. Example:
                // a non-empty cache with an empty embedded manifest gives false, and no cache with
                // an empty embedded manifest gives true. A category found in none of the three
                // lists stays empty.
                if (cache != null) isEmpty = cache.IsEmpty;
                if (embedded != null) isEmpty = isEmpty && embedded.IsEmpty;
                if (access != null && access.Cases != null) isEmpty = false;

                manifest.IsEmpty = isEmpty;
            }

            _onCategoryContentReady(_categories);

            _categories.Clear();
        }

        /// <summary>
        /// Reports an empty category list directly, without touching the callback counter or the
        /// manifest lists.
        /// </summary>
        public void FinishEmpty() {
            _onCategoryContentReady(new List<ICategory>());
        }
    }
}
