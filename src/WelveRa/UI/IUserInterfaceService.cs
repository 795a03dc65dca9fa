namespace WelveRa.UI
{
    /// <summary>
    /// Defines an interface for a user interface service.
    /// </summary>
    public interface IUserInterfaceService
    {
        /// <summary>
        /// Shows this instance.
        /// </summary>
        void Show();

        /// <summary>
        /// Hides this instance.
        /// </summary>
        void Hide();

        /// <summary>
        /// Hides the currently active view in the user ingerface.
        /// </summary>
        void HideActiveView();

        /// <summary>
        /// Adds a view to be present in the UI.
        /// </summary>
        /// <param name="menuView">The view to add.</param>
        void AddView(IMenuView menuView);
    }
}
