namespace WelveRa.UI
{
    /// <summary>
    /// Defines an interface for a menu view.
    /// </summary>
    public interface IMenuView
    {
        /// <summary>
        /// Shows the view.
        /// </summary>
        void Show();

        /// <summary>
        /// Hides the view.
        /// </summary>
        void Hide();
    }
}
