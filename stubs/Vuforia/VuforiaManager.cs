// Stand-in for Vuforia.VuforiaManager (Vuforia AR SDK); the AR camera is the main camera.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaManager
    {
        public static VuforiaManager Instance { get; } = new VuforiaManager();

        private VuforiaManager()
        {
        }

        public VuforiaARController.WorldCenterMode WorldCenterMode
        {
            get => VuforiaHost.WorldCenterMode;
            set => VuforiaHost.WorldCenterMode = value;
        }

        public TrackableBehaviour WorldCenter => VuforiaHost.TrackedTarget;

        public Transform ARCameraTransform => Camera.main != null ? Camera.main.transform : null;
    }
}
