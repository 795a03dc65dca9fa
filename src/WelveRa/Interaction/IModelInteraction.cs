namespace WelveRa.Interaction
{
    /// <summary>
    /// Defines an interface for interactions with elements of a case.
    /// </summary>
    public interface IModelInteraction
    {
        /// <summary>
        /// Enables user input allow user interaction.
        /// </summary>
        /// <param name="isInputEnabled">If <c>true</c>, user input is enabled; otherwise, <c>false</c>.</param>
        void EnableInput(bool isInputEnabled);

        /// <summary>
        /// Updates inputs.
        /// </summary>
        void InputUpdate();

        /// <summary>
        /// Sets if the model is to be moved upon drag with index 0 finger.
        /// </summary>
        /// <param name="enabled">Indication of if wether or not the model can be moved upon drag with index 0 finger.</param>
        void SetDragMoveEnabled(bool enabled);

        /// <summary>
        /// Resets position of the camera to being held by an avatar.
        /// </summary>
        void ResetCamera();
	}
}
