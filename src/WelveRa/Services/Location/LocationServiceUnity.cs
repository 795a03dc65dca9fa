using UnityEngine;

namespace WelveRa.Services.Location
{
    /// <summary>
    /// Location service backed by the device GPS through Unity's Input.location.
    /// </summary>
    public class LocationServiceUnity : ILocationService
    {
        /// <param name="startService">true to start the service at once; otherwise it starts on StartService.</param>
        public LocationServiceUnity(bool startService)
        {
            if (startService)
            {
                StartService();
            }
        }

        public bool IsLocationServiceEnabled => Input.location.isEnabledByUser;

        public void StartService()
        {
            Input.location.Start();
        }

        public void StopService()
        {
            Input.location.Stop();
        }

        public LocationServiceStatus GetStatus()
        {
            return Input.location.status;
        }

        public LocationInfo GetLatestLocationInfo()
        {
            return Input.location.lastData;
        }
    }
}
