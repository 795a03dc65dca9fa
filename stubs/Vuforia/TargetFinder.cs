// Stand-in for Vuforia.TargetFinder (Vuforia AR SDK, cloud recognition).
using UnityEngine;

namespace Vuforia
{
    public class TargetFinder
    {
        public enum InitState
        {
        }

        public enum UpdateState
        {
        }

        public struct TargetSearchResult
        {
            public string MetaData;
        }

        internal TargetFinder()
        {
        }

        public bool StartRecognition()
        {
            SetRecognizing(true);
            return true;
        }

        public bool Stop()
        {
            SetRecognizing(false);
            return true;
        }

        /// <summary>
        /// The argument is ignored here and only the tracked target is forgotten, whereas Vuforia
        /// clears its trackables and can destroy their objects.
        /// </summary>
        public void ClearTrackables(bool destroyGameObjects) => VuforiaHost.TrackedTarget = null;

        public ImageTargetBehaviour EnableTracking(TargetSearchResult result, GameObject gameObject)
        {
            var target = gameObject.GetComponent<ImageTargetBehaviour>();
            if (target != null)
            {
                VuforiaHost.TrackedTarget = target;
            }

            return target;
        }

        private static void SetRecognizing(bool recognizing)
        {
            if (VuforiaHost.Recognizing == recognizing)
            {
                return;
            }

            VuforiaHost.Recognizing = recognizing;
            foreach (var handler in VuforiaHost.CloudHandlers())
            {
                handler.OnStateChanged(recognizing);
            }
        }
    }
}
