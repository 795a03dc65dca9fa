// Stand-in for UnityEngine.LocationService, LocationInfo and LocationServiceStatus (Unity engine); fed by Host.SetLocation.
namespace UnityEngine
{
    public class LocationService
    {
        private bool _startRequested;

        public bool isEnabledByUser { get; private set; }

        public LocationServiceStatus status { get; private set; }

        public LocationInfo lastData { get; private set; }

        public void Start()
        {
            status = LocationServiceStatus.Initializing;
            _startRequested = true;
        }

        public void Stop()
        {
            _startRequested = false;
            status = LocationServiceStatus.Stopped;
        }

        internal void Feed(float latitude, float longitude)
        {
            isEnabledByUser = true;
            lastData = new LocationInfo(latitude, longitude);
        }

        internal void Tick()
        {
            // Initializing until the device has a position.
            if (_startRequested && isEnabledByUser)
            {
                _startRequested = false;
                status = LocationServiceStatus.Running;
            }
        }

        internal void Clear()
        {
            _startRequested = false;
            isEnabledByUser = false;
            status = LocationServiceStatus.Stopped;
            lastData = default(LocationInfo);
        }
    }

    public struct LocationInfo
    {
        internal LocationInfo(float latitude, float longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        public float latitude { get; }
        public float longitude { get; }
    }

    /// <summary>
    /// Unity's enum also has Failed. Here, a start with no fed position never fails and stays
    /// Initializing.
    /// </summary>
    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running
    }
}
