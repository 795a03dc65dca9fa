/*
 * Gathers case lists from the backend, the cache and embedded content into one list and reports it
 * once every expected source has answered. The caller calls IncrementCallbackCount once for each
 * source it will query. Each source's ready method then appends its cases and lowers the count,
 * and the three progress setters feed one shared average.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using UnityEngine;

namespace WelveRa.Services.Data.Containers {
    internal sealed class CaseDescriptionRequest {
        private readonly Progress _progress;
        private readonly Action<List<ICase>> _onCaseDescriptionsReady;
        private readonly List<ICase> _cases = new List<ICase>();
        /// <summary>
        /// Number of source callbacks still awaited: IncrementCallbackCount raises it and
        /// OnCaseDescriptionContentReady lowers it.
        /// </summary>
        private int _caseDescriptionCallbackCount;
        private bool _hasFinished, _debug;


        public CaseDescriptionRequest(Action<float> onProgress, Action<List<ICase>> onCaseDescriptionsReady) {
            _progress = new Progress(onProgress);
            _onCaseDescriptionsReady = onCaseDescriptionsReady;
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
            _caseDescriptionCallbackCount++;
        }

        public void OnBackendCaseDescriptionContentReady(List<ICase> cases) {
            _cases.AddRange(cases);

            if (_debug) Debug.Log("Loaded Backend Cases.");

            OnCaseDescriptionContentReady();
        }

        public void OnCacheCaseDescriptionContentReady(List<ICase> cases) {
            if (_debug) Debug.Log("Loaded Cached Cases.");

            _cases.AddRange(cases);

            OnCaseDescriptionContentReady();
        }

        public void OnEmbeddedCaseDescriptionContentReady(List<ICase> cases) {
            if (_debug) Debug.Log("Loaded Embedded Cases.");

            _cases.AddRange(cases);

            OnCaseDescriptionContentReady();
        }

        private void OnCaseDescriptionContentReady() {
            _caseDescriptionCallbackCount--;

            if (_debug) Debug.Log("Loaded case. Remaining: " + _caseDescriptionCallbackCount);

            // Example: requesting two sources gives a count of 2. The first callback drops it to 1
            // and returns here, and the second drops it to 0, so the combined list is passed on.
            if (_caseDescriptionCallbackCount > 0) return;

            if (_hasFinished) Debug.LogError(GetType().Name + " had a download complete, after it has already finished!");

            _hasFinished = true;

            _onCaseDescriptionsReady(_cases);
        }
    }
}
