// Stand-in for Vuforia.CameraDevice (Vuforia AR SDK).
namespace Vuforia
{
    public class CameraDevice
    {
        public static CameraDevice Instance { get; } = new CameraDevice();

        private CameraDevice()
        {
        }

        public bool IsActive() => VuforiaHost.CameraActive;

        /// <summary>
        /// Always reports success here, while Vuforia returns false when the camera cannot be
        /// started.
        /// </summary>
        public bool Start() => VuforiaHost.CameraActive = true;

        public bool Stop()
        {
            VuforiaHost.CameraActive = false;
            return true;
        }
    }
}
