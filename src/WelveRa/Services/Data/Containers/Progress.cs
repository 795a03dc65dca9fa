/*
 * Combines backend, cache and embedded load progress into one value and reports it whenever any of
 * the three is set.
 */
using System;

namespace WelveRa.Services.Data.Containers {
    internal sealed class Progress {
        private readonly Action<float> _onProgressAction;
        private float _backendProgress;
        private float _cacheProgress;
        private float _embeddedProgress;
        private float _progress;


        public Progress(Action<float> onProgressAction) {
            _onProgressAction = onProgressAction;
        }

        public float BackendProgress {
            set {
                _backendProgress = value;
                UpdateProgress();
            }
        }

        public float CacheProgress {
            set {
                _cacheProgress = value;
                UpdateProgress();
            }
        }

        public float EmbeddedProgress {
            set {
                _embeddedProgress = value;
                UpdateProgress();
            }
        }

        private void UpdateProgress() {
            // Plain average of the three parts, each starting at 0: backend 1, cache 0.5 and
            // embedded 0 give 0.5, and a single finished part alone gives about 0.33.
            _progress = (_backendProgress + _cacheProgress + _embeddedProgress)/3;

            _onProgressAction(_progress);
        }
    }
}
