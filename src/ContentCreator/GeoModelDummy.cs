/*
 * Holds a LocationData value set in the inspector.
 */
using WelveRa.DataModel.Location;
using UnityEngine;

namespace ContentCreator {
    public class GeoModelDummy : CreatorComponent {
        public LocationData LocationData;
    }
}
