namespace WelveRa.Services.MixedReality
{
    /// <summary>
    /// An interface for handling mixed reality events.
    /// </summary>
    public interface ITrackingHandler
    {
        /// <summary>
        /// Performs calls upon enabling the service.
        /// </summary>
        void OnTrackingEnabled();

        /// <summary>
        /// Performs calls upon detecting the universal marker.
        /// </summary>
        void OnTrackingFound();

        /// <summary>
        /// Performs calls upon losing tracking of the universal marker.
        /// </summary>
        void OnTrackingLost();

        /// <summary>
        /// Performs calls upon disabling the service.
        /// </summary>
        void OnTrackingDisabled();

        /// <summary>
        /// Resets the tracking.
        /// </summary>
        void Reset();
    }
}
