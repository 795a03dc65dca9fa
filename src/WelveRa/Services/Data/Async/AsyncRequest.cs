/*
 * Loads local files one after another in a coroutine started through Runnable, and turns each into
 * T with the subclass's ConvertFromWww. Files that fail to load or convert are logged and left
 * out, so the result list can be shorter than the path list and its indexes need not match the
 * paths. The finished callback runs once, after every path has been tried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelvoTo.Utilities;
using WWW = UnityEngine.WWW;

namespace WelveRa.Services.Data.Async
{
    internal abstract class AsyncRequest<T>
    {
        private const string FILE_PREFIX = "file://";

        private readonly Action<float> _onProgress;

        protected abstract T ConvertFromWww(WWW localFile);

        protected AsyncRequest(Action<float> onProgress)
        {
            _onProgress = onProgress;
        }

        protected string ConvertToWwwPath(string path)
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                path = Uri.EscapeUriString(path);
            }
            if (!path.Contains(FILE_PREFIX))
            {
                path = FILE_PREFIX + path;
            }
            return path;
        }

        public void StartLoading(string path, Action<T> onFinishedCallback)
        {
            StartLoading(new[] {path}, list =>
            {
                // An empty list here means the single file failed, and the caller gets default(T),
                // which is null for reference types.
                if (list.Count == 0)
                {
                    onFinishedCallback(default(T));
                    return;
                }

                onFinishedCallback(list[0]);
            });
        }

        public void StartLoading(string[] paths, Action<List<T>> onFinishedCallback)
        {
            Runnable.Run(LoadingRoutine(paths, onFinishedCallback));
        }

        private IEnumerator LoadingRoutine(IList<string> paths, Action<List<T>> onFinishedCallback)
        {
            var results = new List<T>();
            for (int i = 0; i < paths.Count; i++)
            {
                var path = paths[i];
                var wwwPath = ConvertToWwwPath(path);

                WWW localFile = new WWW(wwwPath);
                yield return localFile;
                
                // A load error skips conversion, the progress report and the extra frame wait.
                if (localFile.error != null)
                {
                    Debug.LogError(GetType().Name + "<" + typeof(T) + "> for file \"" + wwwPath + "\" failed with error: " + localFile.error);
                }
                else
                {
                    try
                    {
                        results.Add(ConvertFromWww(localFile));
                    }
                    catch (Exception e)
                    {
                        // A file that fails to convert is left out like one that fails to load.
                        Debug.LogError(GetType().Name + "<" + typeof(T) + "> for file \"" + wwwPath + "\" failed to convert: " + e.Message);
                    }

                    // Report progress back to the client
                    _onProgress(i / (float) paths.Count);

                    yield return null; // smooth GUI updates
                }

                // Each WWW is disposed after its attempt, whether it succeeded or failed.
                localFile.Dispose();
            }

            // Per-file reports use i / count before the file is counted. Four paths report 0,
            // 0.25, 0.5 and 0.75, so only this call reaches 1. An empty path list reports 1 and
            // then returns an empty list.
            _onProgress(1f); // Make sure the progress bar is full
            yield return null; // Smooth GUI update
            
            onFinishedCallback(results);
        }
    }
}
