// Stand-in for Vuforia.Device (Vuforia AR SDK): one viewer, "Generic Cardboard".
using System.Collections.Generic;

namespace Vuforia
{
    public class Device
    {
        public enum Mode
        {
            MODE_AR,
            MODE_VR
        }

        public static Device Instance { get; } = new Device();

        private Device()
        {
        }

        public Mode GetMode()
        {
            var mode = VuforiaHost.Mode;
            return mode == MixedRealityController.Mode.HANDHELD_VR || mode == MixedRealityController.Mode.VIEWER_VR ? Mode.MODE_VR : Mode.MODE_AR;
        }

        public bool IsViewerActive()
        {
            var mode = VuforiaHost.Mode;
            return mode == MixedRealityController.Mode.VIEWER_AR || mode == MixedRealityController.Mode.VIEWER_AR_DEVICETRACKER || mode == MixedRealityController.Mode.VIEWER_VR;
        }

        public IViewerParameters GetSelectedViewer() => VuforiaHost.Viewer;

        public IViewerParametersList GetViewerList() => new ViewerList();

        private sealed class ViewerList : IViewerParametersList
        {
            public IEnumerable<IViewerParameters> GetAllViewers()
            {
                // The list always holds this one fixed viewer, while Vuforia returns the viewers
                // known to its device database.
                yield return new Viewer();
            }
        }

        private sealed class Viewer : IViewerParameters
        {
            public string GetName() => "Generic Cardboard";
        }
    }
}
