namespace WelveRa.DataModel.Location
{
    /// <summary>
    /// Defines a location information data model.
    /// </summary>
    public interface ILocationData
    {
        /// <summary>
        /// Gets an address related to a location.
        /// </summary>
        /// <returns>An address related to a location.</returns>
        string GetAddress();

        /// <summary>
        /// Gets the latitude of the geo position.
        /// </summary>
        /// <returns>The latitude of the geo position.</returns>
        float GetLatitude();

        /// <summary>
        /// Gets the longitude of the geo position.
        /// </summary>
        /// <returns>The longitude of the geo position.</returns>
        float GetLongitude();
    }
}
