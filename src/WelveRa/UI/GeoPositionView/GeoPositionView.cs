/*
 * Shows the case's geo model, its address, and a live distance from the device to the case.
 * ShowGeoView reads the location data from the case's asset container, starts the location service
 * and loads the geo model in a coroutine, which ends the loading screen when it finishes. Update
 * recomputes the haversine distance each frame while the service is running. HideView stops the
 * service again.
 */
using System.Collections;
using System.Globalization;
using WelveRa.DataModel;
using WelveRa.DataModel.Location;
using WelveRa.Services;
using WelveRa.Services.Location;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.GeoPositionView
{
    /// <summary>
    /// Shows the case's geo model in place of the main model, its address, and the distance from
    /// the device to the case while the view is open.
    /// </summary>
    internal sealed class GeoPositionView : MenuView
    {
        /// <summary>
        /// Mean Earth radius, so distances come out in kilometres.
        /// </summary>
        private const float EARTH_RADIUS_KM = 6371f;

        [SerializeField] private Text _addressText;
        [SerializeField] private Text _distanceText;

        private ILocationData _locationData;
        private ILocationService _locationService;

        public void ShowGeoView(ICase activeCase)
        {
            Show();

            _locationData = activeCase.GetAssetContainer().GetLocationData();
            _addressText.text = _locationData == null ? string.Empty : _locationData.GetAddress();
            // Without location data, both texts stay empty and Update never fills in a distance.
            _distanceText.text = _locationData == null ? string.Empty : "Locating...";

            _locationService = ServiceLocator.GetLocationService();
            // Started on every show and stopped in HideView, so the GPS runs only while this view
            // is open.
            _locationService.StartService();

            StartCoroutine(ShowGeoModel());
        }

        private IEnumerator ShowGeoModel()
        {
            var universalMarkerObject = ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject();
            // The loading screen stays up until the geo model has loaded and is shown.
            yield return StartCoroutine(universalMarkerObject.LoadAndShowGeoModel());
            OnLoadingFinished();
        }

        protected override void HideView()
        {
            base.HideView();
            _locationService.StopService();
        }

        private void Update()
        {
            // Until the service reports Running, the text keeps showing "Locating...".
            if (_locationData == null || _locationService.GetStatus() != LocationServiceStatus.Running)
            {
                return;
            }

            LocationInfo location = _locationService.GetLatestLocationInfo();
            float distance = GetDistanceKm(location.latitude, location.longitude,
                _locationData.GetLatitude(), _locationData.GetLongitude());
            // Invariant culture keeps the decimal point; for example 3.456 km displays as "3.46
            // km" on every locale.
            _distanceText.text = distance.ToString("0.00", CultureInfo.InvariantCulture) + " km";
        }

        /// <summary>
        /// Great-circle (haversine) distance between two latitude/longitude points in degrees.
        /// </summary>
        private static float GetDistanceKm(float latitudeA, float longitudeA, float latitudeB, float longitudeB)
        {
            // Both deltas are converted to radians, because Mathf trigonometry works in radians.
            float deltaLatitude = (latitudeB - latitudeA) * Mathf.Deg2Rad;
            float deltaLongitude = (longitudeB - longitudeA) * Mathf.Deg2Rad;
            // a is the haversine term. For two points one degree of latitude apart on the same
            // meridian, deltaLatitude ≈ 0.017453 and a ≈ sin²(0.0087266) ≈ 7.615e-5.
            float a = Mathf.Sin(deltaLatitude / 2f) * Mathf.Sin(deltaLatitude / 2f) +
                      Mathf.Cos(latitudeA * Mathf.Deg2Rad) * Mathf.Cos(latitudeB * Mathf.Deg2Rad) *
                      Mathf.Sin(deltaLongitude / 2f) * Mathf.Sin(deltaLongitude / 2f);
            // Continuing the one-degree example: atan2(√a, √(1−a)) ≈ 0.0087266, and 2 × 6371 ×
            // 0.0087266 ≈ 111.19 km.
            return 2f * EARTH_RADIUS_KM * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1f - a));
        }
    }
}
