/*
 * Combines three sources of categories and cases (the backend, the on-device cache and files
 * embedded with the app) into single answers for callers, and keeps the cache in step with the
 * backend. Category content is resolved as a chain of callbacks: embedded manifests, then cached
 * manifests, then a merge that picks one source per category name and starts the content loaders.
 * Case manifests are fetched from all three sources at once. The cached and embedded lists are
 * kept in fields through callbacks handed to CaseManifestRequest, so GetCaseDescriptionContent
 * relies on a completed GetCaseManifests. Case assets downloaded from the backend are written to
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveRa.Backend;
using WelveRa.DataModel;
using WelveRa.Services.Data.Async;
using WelveRa.Services.Data.Containers;
using UnityEngine;
using ExtensionMethods = WelveRa.DataModel.ExtensionMethods;

namespace WelveRa.Services.Data
{
    public class DataService
    {
        // Members
        private readonly BackendDataLoader _backendLoader;
        private readonly EmbeddedDataService _embeddedLoader;
        private readonly CacheDataService _cacheLoader;
        /// <summary>
        /// The saver is a separate object from _cacheLoader; the parameterless constructor creates
        /// two distinct CacheDataService instances, one for reading the cache and one for writing
        /// it.
        /// </summary>
        private readonly IDataSaver _cacheSaver;
        
        /// <summary>
        /// Latest cache and embedded case manifests from GetCaseManifests, set by the callbacks
        /// given to CaseManifestRequest. GetCaseDescriptionContent only reads them and copies them
        /// before filtering.
        /// </summary>
        private List<CaseManifest> _tempCachedCaseManifests;
        private List<CaseManifest> _tempEmbeddedCaseManifests;
        
        // Constructor
        public DataService() : this(new BackendDataLoader(), new CacheDataService(), new CacheDataService(), new EmbeddedDataService())
        {
        }
        
        public DataService(BackendDataLoader backendLoader, CacheDataService cacheLoader, IDataSaver cacheSaver, EmbeddedDataService embeddedLoader)
        {
            _backendLoader = backendLoader;
            _cacheLoader = cacheLoader;
            _embeddedLoader = embeddedLoader;
            _cacheSaver = cacheSaver;
        }

        /// <summary>
        /// Category manifests come only from the backend here; cache and embedded manifests are
        /// consulted later, in GetCategoryContent.
        /// </summary>
        public void GetCategoryManifests(Action<float> onProgress, Action<List<CategoryManifest>> onCategoryManifestsReady)
        {
            _backendLoader.GetCategoryManifests(onProgress, onCategoryManifestsReady);
        }

        public void GetCategoryContent(List<CategoryManifest> manifests, Action<float> onProgress, Action<List<ICategory>> onCategoryContentReady)
        {
            CategoryContentRequest request = new CategoryContentRequest(_cacheSaver, onProgress, onCategoryContentReady);
            
            // The caller's list is treated as the backend's view; if it is empty,
            // OnCacheCategoryManifestsReady falls back to every cached category.
            request.AddBackendCategoryManifests(manifests);
            request.AddAccessCategoryManifests(ServiceLocator.UserAccessService.AccessCategoryManifests);
            
            // Get Embedded categories manifests
            _embeddedLoader.GetCategoryManifests(progress => { }, (list) =>
                {
                    // Progress from the embedded and cache manifest reads is discarded; only the
                    // content loads started later report progress. The cache is read only after
                    // the embedded list is in, so all lists are present when the merge runs.
                    request.AddEmbeddedCategoryManifests(list);

                    GetCachedCategoryManifests(request);
                }
            );
        }
        
        private void GetCachedCategoryManifests(CategoryContentRequest request)
        {
          _cacheLoader.GetCategoryManifests(progress => { }, (list) =>
                {
                    request.AddCachedCategoryManifests(list);

                    OnCacheCategoryManifestsReady(request);
                }
            );
        }
        
        /// <summary>
        /// Chooses one source per category name and starts the loads. With backend manifests
        /// present, a cached category is reused only if the backend has one with the same name,
        /// LastModified and IsEmpty, and the backend list then drops those names. Example: backend
        /// [A changed, B unchanged] and cache [A old, B] give cache [B] and backend [A]. Embedded
        /// categories fill only names neither list has. With no backend manifests, every cached
        /// category is kept as it is.
        /// </summary>
        private void OnCacheCategoryManifestsReady(CategoryContentRequest request)
        {
            // Special consideration for avoiding categories with new content but the same category already being on the cache
            
            List<CategoryManifest> cacheManifests;
            List<CategoryManifest> backendManifests = request.BackendCategoryManifests;
            if (backendManifests.Count == 0)
            {
                cacheManifests = request.CacheCategoryManifests;
            }
            else
            {
                cacheManifests = request.CacheCategoryManifests
                    .Where(c => request.BackendCategoryManifests.Any(b => c.Name.Equals(b.Name) && c.LastModified.Equals(b.LastModified) && b.IsEmpty == c.IsEmpty))
                    .ToList();
                
                backendManifests = request.BackendCategoryManifests
                    .Where(b => !cacheManifests.Any(c => c.Name.Equals(b.Name)))
                    .ToList();
            }
            
            List<CategoryManifest> mergedLists = new List<CategoryManifest>();
            mergedLists.AddRange(backendManifests); 
            mergedLists.AddRange(cacheManifests);

            // Don't consider this category if it's on the cache OR the backend
            List<CategoryManifest> embeddedManifests = request.EmbeddedCategoryManifests
                .Where(c => !mergedLists.Any(b => c.Name.Equals(b.Name)))
                .ToList();

            
            // When nothing is left, the request is finished empty and neither cleanup nor loading
            // takes place.
            if (cacheManifests.Count  + backendManifests.Count + embeddedManifests.Count == 0)
            {
                Debug.LogWarning("No CategoryManifests to load content for!");
                request.FinishEmpty();
                return;
            }
            
            // Cleanup runs before any loading starts and is given the already filtered embedded
            // list.
            CleanupCachedCategories(request, embeddedManifests);

            
            // Increment the count only if the list is not empty
            bool backend = backendManifests.Count > 0;
            bool cache = cacheManifests.Count > 0;
            bool embedded = embeddedManifests.Count > 0;
            
            // Every non-empty source is counted before any loader starts, so the request knows how
            // many results to expect before the first one can arrive; an empty source is not
            // counted.
            if (backend)
            {
                request.IncrementCallbackCount();
            }
            
            if (cache)
            {
                request.IncrementCallbackCount();
            }
            
            if (embedded)
            {
                request.IncrementCallbackCount();
            }
            
            // Load data
            
            if (backend)
            {
                _backendLoader.GetCategoryContent(backendManifests, request.OnBackendProgress,
                    request.OnBackendCategoryContentReady);
            }
            else
            {
                // A skipped source only reports full progress and gets no content callback, which
                // matches the count above that left it out.
                request.OnBackendProgress(1f);
            }
            
            if (cache)
            {
                _cacheLoader.GetCategoryContent(cacheManifests, request.OnCacheProgress, request.OnCacheCategoryContentReady);
            }
            else
            {
                request.OnCacheProgress(1f);
            }
            
            if (embedded)
            {
                _embeddedLoader.GetCategoryContent(embeddedManifests, request.OnEmbeddedProgress, request.OnEmbeddedCategoryContentReady);
            }
            else
            {
                request.OnEmbeddedProgress(1f);
            }
        }
        
        /// <summary>
        /// Delete cached categories that are neither on the backend nor embedded,
        /// and delete the cached cases of categories that are now empty on the backend
        /// </summary>
        private void CleanupCachedCategories(CategoryContentRequest request, List<CategoryManifest> embeddedManifests)
        {
            // Nothing is deleted inside the Unity editor or when there are no backend manifests,
            // so an empty backend list never removes cached data.
            if (!Application.isEditor && request.BackendCategoryManifests.Count > 0)
            {
                List<CategoryManifest> cachedManifests = request.CacheCategoryManifests
                        .Where(c => 
                            !request.BackendCategoryManifests.Any(b => c.Name.Equals(b.Name)) 
                            && !embeddedManifests.Any(b => c.Name.Equals(b.Name))
                            )
                    .ToList();

                foreach (CategoryManifest manifest in cachedManifests)
                {
                    _cacheSaver.DeleteCategory(manifest);
                }
                
                // separately check which ones need to have all cases deleted
                
                
                List<CategoryManifest> wasEmptyList = request.CacheCategoryManifests
                    .Where(c => 
                        request.BackendCategoryManifests.Any(b => c.Name.Equals(b.Name) && b.IsEmpty && !c.IsEmpty))
                    .ToList();

                // The cached copy must not itself be marked empty for its cases to be deleted.
                foreach (CategoryManifest manifest in wasEmptyList)
                {
                    _cacheSaver.DeleteAllCasesInCategory(manifest);
                }
            }
        }
        
        /// <summary>
        /// Asks all three sources at once, with exactly three results counted before any request
        /// starts.
        /// </summary>
        public void GetCaseManifests(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady)
        {
            CaseManifestRequest request = new CaseManifestRequest(category, 
                onProgress, 
                onCaseManifestsReady, 
                OnCachedCaseManifestsReady, 
                OnEmbeddedCaseManifestsReady);
            
            request.IncrementCallbackCount();
            request.IncrementCallbackCount();
            request.IncrementCallbackCount();
            
            _backendLoader.GetCaseManifests(category, request.OnBackendProgress, request.OnBackendCaseManifestsReady);
            
            _cacheLoader.GetCaseManifests(category, request.OnCacheProgress, request.OnCachedCaseManifestsReady);
            
            _embeddedLoader.GetCaseManifests(category, request.OnEmbeddedProgress,
                request.OnEmbeddedCaseManifestsReady);
        }

        private void OnCachedCaseManifestsReady(List<CaseManifest> caseManifests)
        {
            // Each call overwrites the previous list, so the field holds whatever the most recent
            // GetCaseManifests produced.
            _tempCachedCaseManifests = caseManifests;
        }

        private void OnEmbeddedCaseManifestsReady(List<CaseManifest> caseManifests)
        {
            _tempEmbeddedCaseManifests = caseManifests;
        }

        // List removes the element u are removing and can't get a working "RemoveAll()" clause without re-coding everything
        // so this messy-looking iteration looks through the "toRemoveFrom" list and removes any casemanifest if the same
        // casemanifest in the other list ("reference" list) is newer than it. Gross!
        private void RemoveOutdatedCases(ref List<CaseManifest> toRemoveFrom, ref List<CaseManifest> reference)
        {
            // Only the first reference entry with the same name is compared, because of the break.
            // After RemoveAt the next element shifts into slot i, so i-- makes the loop revisit
            // that slot. Example: toRemoveFrom [A, B] and reference [A], where the reference A
            // IsNewerThan the listed A: A is removed, i goes to -1 and then 0, and B is checked,
            // finds no match and stays.
            for (int i = 0; i < toRemoveFrom.Count; i++)
            {
                for (int j = 0; j < reference.Count; j++)
                {
                    if (toRemoveFrom[i].Name == reference[j].Name)
                    {
                        if (reference[j].IsNewerThan(toRemoveFrom[i]))
                        {
                            toRemoveFrom.RemoveAt(i);
                            i--;
                        }
                        // A name match ends the inner search whether or not anything was removed.
                        break;
                    }
                }
            }
        }
        
        // As above, but this one removes all cases that already appear inside the "reference" list
        private void RemoveDuplicateCases(ref List<CaseManifest> toRemoveFrom, ref List<CaseManifest> reference)
        {
            // Drops every entry whose name appears anywhere in reference, regardless of version;
            // entries with no match stay, and i-- revisits the slot that the next element shifts
            // into.
            for (int i = 0; i < toRemoveFrom.Count; i++)
            {
                for (int j = 0; j < reference.Count; j++)
                {
                    if (toRemoveFrom[i].Name == reference[j].Name)
                    {
                        toRemoveFrom.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

        // As "RemoveOutdatedCases", but returns the cases instead of removing them
        private List<CaseManifest> FindOutdatedCases(List<CaseManifest> toFindIn, List<CaseManifest> reference)
        {
            // Uses the same match rule as RemoveOutdatedCases, so with the same inputs it returns
            // exactly the entries that method would remove, and it leaves toFindIn unchanged.
            List<CaseManifest> found = new List<CaseManifest>();
            for (int i = 0; i < toFindIn.Count; i++)
            {
                for (int j = 0; j < reference.Count; j++)
                {
                    if (toFindIn[i].Name == reference[j].Name)
                    {
                        if (reference[j].IsNewerThan(toFindIn[i]))
                        {
                            found.Add(toFindIn[i]);
                        }
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Splits the requested cases so each name loads from one source: embedded unless the cache
        /// or the given list has it newer, then cached unless the given list has it newer,
        /// otherwise the backend. Example: case X embedded v1, cached v2, requested v3; the
        /// embedded copy loses to the cache, the cached copy loses to v3 and is queued for
        /// deletion, and X is fetched from the backend.
        /// </summary>
        public void GetCaseDescriptionContent(List<CaseManifest> manifests, Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady)
        {
            // Special consideration for avoiding cases with new content but the same case already being on the cache/embeds
            CaseDescriptionRequest request =
                new CaseDescriptionRequest(onProgress, onCaseDescriptionsReady);
            
            // For every one of the given manifests, check if the same case is on the cache or embed with a newer version
            List<CaseManifest> embeddedManifests = new List<CaseManifest>(_tempEmbeddedCaseManifests);
            RemoveOutdatedCases(ref embeddedManifests, ref _tempCachedCaseManifests); // Removes any duplicate manifests with lower version number
            RemoveOutdatedCases(ref embeddedManifests, ref manifests);

            // Working on copies leaves the stored fields and the caller's list unchanged; only the
            // local lists are filtered.
            List<CaseManifest> cachedManifests = new List<CaseManifest>(_tempCachedCaseManifests);
            // Names still on the embedded side win over the cache; these embedded entries have
            // already passed the version checks above.
            RemoveDuplicateCases(ref cachedManifests, ref embeddedManifests);
            // This must run before the RemoveOutdatedCases call below it, because that call removes
            // the same cases from cachedManifests.
            List<CaseManifest> cachedManifestsToDelete = FindOutdatedCases(cachedManifests, manifests); // We call this "toDelete" as we can then delete the outdated case's cached assets after the descriptions are downloaded.

            // Then remove the given cases for which there are older versions on the cache/embeds
            RemoveOutdatedCases(ref cachedManifests, ref manifests);
            
            // Names still held by the embedded or cached list are removed, so the backend only
            // gets cases that no other source will supply.
            List<CaseManifest> normalManifests = new List<CaseManifest>(manifests);
            RemoveDuplicateCases(ref normalManifests, ref embeddedManifests);
            RemoveDuplicateCases(ref normalManifests, ref cachedManifests);
            
            // Outdated cached copies are deleted now, before any description load starts.
            if (cachedManifestsToDelete.Count > 0)
            {
                CleanupCachedCases(cachedManifestsToDelete);
            }
            
            // All three sources are counted every time, since each branch below either starts a
            // loader or reports an empty result at once.
            request.IncrementCallbackCount();
            request.IncrementCallbackCount();
            request.IncrementCallbackCount();
            
            if (normalManifests.Count > 0)
            {
                _backendLoader.GetCaseDescriptionContent(normalManifests, request.OnBackendProgress,
                    request.OnBackendCaseDescriptionContentReady);
            }
            else
            {
                // With nothing to ask, the source still reports full progress and an empty list,
                // so the request receives all three results.
                request.OnBackendProgress(1f);
                request.OnBackendCaseDescriptionContentReady(new List<ICase>());
            }

            if (cachedManifests.Count > 0)
            {
                _cacheLoader.GetCaseDescriptionContent(cachedManifests, request.OnCacheProgress, request.OnCacheCaseDescriptionContentReady);
            }
            else
            {
                request.OnCacheProgress(1f);
                request.OnCacheCaseDescriptionContentReady(new List<ICase>());
            }

            if (embeddedManifests.Count > 0)
            {
                _embeddedLoader.GetCaseDescriptionContent(embeddedManifests, request.OnEmbeddedProgress,
                    request.OnEmbeddedCaseDescriptionContentReady);
            }
            else
            {
                request.OnEmbeddedProgress(1f);
                request.OnEmbeddedCaseDescriptionContentReady(new List<ICase>());
            }
        }

        private void CleanupCachedCases(List<CaseManifest> cachedManifests)
        {
            foreach (var deletable in cachedManifests)
            {
                Debug.Log("Deleting Case " + deletable.Name + " from device cache as newer version was found on backend.");
                _cacheSaver.DeleteCase(deletable); 
            }
        }

        /// <summary>
        /// One source is chosen from the case's own flags, embedded before cached and the backend
        /// otherwise, after a small first progress value is reported.
        /// </summary>
        public void GetCaseAssetContent(ICase @case, Action<float> onProgress, Action onCaseDataReady)
        {
            onProgress(.001f);
            if (@case.IsEmbedded)
            {
                _embeddedLoader.GetCaseAssetContent(@case, onProgress, onCaseDataReady);
            }
            else if(@case.IsCached)
            {
                _cacheLoader.GetCaseAssetContent(@case, onProgress, onCaseDataReady);
            }
            else
            {
                // Backend downloads are written to the cache, case entry then content, before the
                // caller is told the data is ready.
                _backendLoader.GetCaseAssetContent(@case, onProgress, () =>
                {
                    _cacheSaver.AddCase(@case);
                    _cacheSaver.AddCaseContent(@case);
                    onCaseDataReady();
                });
            }
        }

        /// <summary>
        /// Only the cached copy is removed, found through the case's manifest.
        /// </summary>
        public void DeleteCase(ICase @case)
        {
            Debug.Log("Deleting Case "+@case.Name);
            _cacheSaver.DeleteCase(@case.GetManifest());
        }
    }
}
