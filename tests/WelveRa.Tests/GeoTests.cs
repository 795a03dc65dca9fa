/*
 * Tests the geo view of the Mill case, which hides the main model and places the case's geo model
 * under the marker. It also starts location services, shows the address and the GPS distance, and
 * undoes all of this on Back. A second test removes LocationData.json from the cache to check that
 * the view still works without an address or a distance.
 */
using System.IO;
using UnityEngine;
using WelveRa.Services.MixedReality;
using Xunit;

namespace WelveRa.Tests
{
    public class GeoTests
    {
        [Fact]
        public void GeoViewShowsGeoModelAddressAndDistanceAndHideBringsBackTheModel()
        {
            using (var app = new TestApp())
            {
                app.OpenCase("CategoryButton#1", "CaseButton");
                var marker = Object.FindObjectOfType<UniversalMarkerObject>();
                marker.RequestActiveModel(out var model);
                var shown = app.Run("tap GeoPositionButton");
                Assert.Contains("text Address: 1 Mill Street, Demo Town", shown);
                Assert.Contains("text Distance: Locating...", shown);
                // 0.1 degrees of latitude north of the mill: 6371 km * 0.1 * pi / 180.
                shown = app.Run("gps 55.7761 12.5683", "km");
                Assert.Contains("text Distance: 11.12 km", shown);
                Assert.False(model.activeSelf);
                var geo = marker.transform.GetChild(0).gameObject;
                Assert.Equal(("Mill_Geo(Clone)", true), (geo.name, geo.activeSelf));
                Assert.Equal(LocationServiceStatus.Running, Input.location.status);

                shown = app.Run("tap Back");
                Assert.DoesNotContain("Address", shown);
                Assert.True(model.activeSelf);
                // A destroyed Unity object compares equal to null, so Back destroys the geo model
                // clone.
                Assert.True(geo == null);
                Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);

                app.Run("tap GeoPositionButton", "km");
                // Entering the geo view again leaves only one child under the marker, so clones do
                // not pile up.
                Assert.Equal(1, marker.transform.childCount);
                Assert.True(marker.transform.GetChild(0).gameObject.activeSelf);
                Assert.False(model.activeSelf);
            }
        }

        [Fact]
        public void CaseWithoutLocationDataShowsNoAddressNorDistance()
        {
            using (var app = new TestApp())
            {
                app.OpenCase("CategoryButton#1", "CaseButton");
                app.Run("tap Back", "CaseButton");
                // The cached location file is removed between two openings, so the second opening
                // reads a case without location data.
                File.Delete(Path.Combine(app.Settings.DataPath, "Cache/Categories/Buildings/Cases/Mill/LocationData.json"));
                app.Run("tap CaseButton", "toggle AR");
                var shown = app.Run("tap GeoPositionButton");
                Assert.DoesNotContain("text Address", shown);
                Assert.DoesNotContain("text Distance", shown);
                Assert.Equal("Mill_Geo(Clone)", Object.FindObjectOfType<UniversalMarkerObject>().transform.GetChild(0).name);
                // No exception is logged when the location data is missing.
                Assert.DoesNotContain(Host.Logs, l => l.Contains("Exception"));
            }
        }
    }
}
