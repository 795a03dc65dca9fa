using UnityEngine;

namespace WelveRa.Services.Location
{
	/// <summary>
	/// Defines an interface for a service providing GPS locational data.
	/// </summary>
    public interface ILocationService
    {
        /// <summary>
        /// Gets a value indicating if the location service is enabled.
        /// </summary>
        bool IsLocationServiceEnabled { get; }

        /// <summary>
        /// Starts the location service.
        /// </summary>
        void StartService();

        /// <summary>
        /// Stops the location service.
        /// </summary>
        void StopService();

        /// <summary>
        /// Gets the status of the location service.
        /// </summary>
        /// <returns>The status of the location service.</returns>
        LocationServiceStatus GetStatus();

        /// <summary>
        /// Gets the latest location information.
        /// </summary>
        /// <returns>The latest location information.</returns>
        LocationInfo GetLatestLocationInfo();
	}
}
