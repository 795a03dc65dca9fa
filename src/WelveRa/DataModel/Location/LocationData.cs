using System;

namespace WelveRa.DataModel.Location
{
    /// <summary>
    /// Address and GPS position of a geo-capable case, as stored in LocationData.json.
    /// </summary>
    [Serializable]
    public class LocationData : ILocationData
    {
        public string Address;
        public float Latitude;
        public float Longitude;

        public string GetAddress()
        {
            return Address;
        }

        public float GetLatitude()
        {
            return Latitude;
        }

        public float GetLongitude()
        {
            return Longitude;
        }
    }
}
