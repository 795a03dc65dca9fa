/*
 * Collects case manifests for one category from the backend, the cache and embedded content, marks
 * which ones the category grants access to, and merges them into one list once all expected
 * sources have reported. IncrementCallbackCount must be called once per source before any source
 * starts, since each ready method lowers the counter and the merge runs when it reaches zero.
 * Cached and embedded results are also passed straight to their own callbacks as they arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveRa.DataModel;

namespace WelveRa.Services.Data.Containers {
    internal sealed class CaseManifestRequest {
        private int _caseManifestCallbackCount;
        /// <summary>
        /// Stays an empty list if the backend never reports, which makes the merge fall back to the
        /// cached manifests.
        /// </summary>
        private List<CaseManifest> _backendCaseManifests;
        private List<CaseManifest> _cacheCaseManifests;
        private List<CaseManifest> _embeddedCaseManifests;
        private readonly Progress _progress;
        private readonly Action<List<CaseManifest>> _onCaseManifestsReady;
        private readonly Action<List<CaseManifest>> _onNewCachedCaseManifestsReady;
        private readonly Action<List<CaseManifest>> _onNewEmbeddedCaseManifestsReady;
        private ICategory _category;


        public CaseManifestRequest(ICategory category, Action<float> onProgress, Action<List<CaseManifest>> onCaseManifestsReady, Action<List<CaseManifest>> onNewCachedCaseManifestsReady,
            Action<List<CaseManifest>> onNewEmbeddedCaseManifestsReady) {
            _category = category;
            _progress = new Progress(onProgress);
            _onCaseManifestsReady = onCaseManifestsReady;
            _onNewCachedCaseManifestsReady = onNewCachedCaseManifestsReady;
            _onNewEmbeddedCaseManifestsReady = onNewEmbeddedCaseManifestsReady;
            _backendCaseManifests = new List<CaseManifest>();
            _cacheCaseManifests = new List<CaseManifest>();
            _embeddedCaseManifests = new List<CaseManifest>();
        }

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
            _caseManifestCallbackCount++;
        }

        public void OnBackendCaseManifestsReady(List<CaseManifest> caseManifests) {
            SetCaseAccess(caseManifests, true);

            _backendCaseManifests = caseManifests;

            OnCaseManifestsReady();
        }

        public void OnCachedCaseManifestsReady(List<CaseManifest> caseManifests) {
            SetCaseAccess(caseManifests, false);

            _cacheCaseManifests = caseManifests;
            _onNewCachedCaseManifestsReady(caseManifests);

            OnCaseManifestsReady();
        }

        public void OnEmbeddedCaseManifestsReady(List<CaseManifest> caseManifests) {
            SetCaseAccess(caseManifests, false);

            _embeddedCaseManifests = caseManifests;
            _onNewEmbeddedCaseManifestsReady(caseManifests);

            OnCaseManifestsReady();
        }

        private void OnCaseManifestsReady() {
            _caseManifestCallbackCount--;

            if (_caseManifestCallbackCount < 0) {
                throw new IndexOutOfRangeException(
                    "Received callback after expected amount of events have happened. Remember to call 'IncrementCallbackCount()' for every expected call, before initiating the first one.");
            }

            if (_caseManifestCallbackCount > 0) return;

            List<CaseManifest> toReturn;

            // Prioritize backend cases.
            if (_backendCaseManifests.Count > 0) toReturn = _backendCaseManifests;
            else toReturn = _cacheCaseManifests;

            // Merge 'toReturn' with embedded cases
            var embeddedCases = _embeddedCaseManifests.Where(c => !toReturn.Any(b => c.Name.Equals(b.Name))).ToList();

            // Example: backend [A, B] with embedded [B, C] yields [A, B, C]. An embedded manifest
            // is only added when no chosen manifest shares its name, and the appended items come
            // from the embedded list.
            toReturn.AddRange(embeddedCases);

            // Call callback
            _onCaseManifestsReady(toReturn);
        }

        /// <summary>
        /// Resets HasAccess on every given manifest, then sets it only where the category
        /// manifest's Cases contains a case of the same name; when Cases is null, nothing gets
        /// access. When removeCasesWithNoAccess is true, as for backend results, manifests without
        /// access are removed in place from the caller's list.
        /// </summary>
        private void SetCaseAccess(List<CaseManifest> cases, bool removeCasesWithNoAccess) {
            var category = _category.GetManifest();

            foreach (var c in cases) {
                c.HasAccess = false;
            }

            if (category.Cases != null) {
                foreach (var contentCase in cases.Where(contentCase => category.Cases.Any(accessCase => contentCase.Name == accessCase.Name))) {
                    contentCase.HasAccess = true;
                }
            }

            if (removeCasesWithNoAccess) {
                for (int i = 0; i < cases.Count; i++) {
                    if (cases[i].HasAccess) continue;

                    // Stepping the index back after RemoveAt revisits the element that shifted
                    // into this slot, so consecutive entries without access are all removed.
                    cases.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
