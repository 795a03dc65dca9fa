using WelveRa.DataModel;

namespace WelveRa.Interaction
{
	/// <summary>
	/// Defines an interface for activating layers.
	/// </summary>
    public interface ILayerActivator
    {
        /// <summary>
        /// Sets the state of the activation of a layer.
        /// </summary>
        /// <param name="isActive">Indication of if the layer is to be active or not.</param>
        /// <param name="layer">The layer to change state of.</param>
        void SetLayerActive(bool isActive, ILayer layer);
	}
}
