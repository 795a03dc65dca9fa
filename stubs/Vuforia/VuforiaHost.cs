// Stand-in for the Vuforia engine's runtime state; host-facing (not Vuforia API): the host makes the camera see targets.
using System.Collections.Generic;
using System.Linq;

namespace Vuforia
{
    public static class VuforiaHost
    {
        internal static bool CameraActive;
        internal static bool TrackerActive;
        internal static bool Recognizing;
        internal static MixedRealityController.Mode Mode;
        internal static IViewerParameters Viewer;
        internal static VuforiaARController.WorldCenterMode WorldCenterMode;
        internal static ImageTargetBehaviour TrackedTarget;
        internal static readonly List<CloudRecoBehaviour> CloudRecos = new List<CloudRecoBehaviour>();

        public static void Reset()
        {
            CameraActive = TrackerActive = Recognizing = false;
            Mode = default;
            Viewer = null;
            WorldCenterMode = default;
            TrackedTarget = null;
            CloudRecos.Clear();
        }

        public static void SeeCloudTarget(string metaData)
        {
            if (!Recognizing)
            {
                return;
            }

            // Results here carry only metadata, unlike Vuforia's search results, which also name
            // the target and give its id.
            var result = new TargetFinder.TargetSearchResult { MetaData = metaData };
            foreach (var handler in CloudHandlers())
            {
                handler.OnNewSearchResult(result);
            }
        }

        public static void SetTrackableStatus(TrackableBehaviour.Status status)
        {
            // Only a target whose tracking the app enabled reports a status.
            if (TrackedTarget != null)
            {
                TrackedTarget.SetStatus(status);
            }
        }

        internal static ICloudRecoEventHandler[] CloudHandlers()
        {
            return CloudRecos.Where(c => c != null).SelectMany(c => c.Handlers).ToArray();
        }
    }
}
