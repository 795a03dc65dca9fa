// Stand-in for Vuforia.MixedRealityController (Vuforia AR SDK). default(Mode) is none of the six modes.
namespace Vuforia
{
    public class MixedRealityController
    {
        public enum Mode
        {
            HANDHELD_AR = 1,
            HANDHELD_AR_DEVICETRACKER,
            HANDHELD_VR,
            VIEWER_AR,
            VIEWER_AR_DEVICETRACKER,
            VIEWER_VR
        }

        public static MixedRealityController Instance { get; } = new MixedRealityController();

        private MixedRealityController()
        {
        }

        /// <summary>
        /// Only records the mode for Device to read back; Vuforia also reconfigures the camera and
        /// rendering for the new mode.
        /// </summary>
        public void SetMode(Mode mode) => VuforiaHost.Mode = mode;

        public void SetViewerParameters(IViewerParameters viewerParameters) => VuforiaHost.Viewer = viewerParameters;
    }
}
