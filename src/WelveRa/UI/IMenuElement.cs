namespace WelveRa.UI
{
    /// <summary>
    /// Defines an interface for a menu element.
    /// </summary>
    public interface IMenuElement
    {
        /// <summary>
        /// Shows this instance.
        /// </summary>
        void Show();

        /// <summary>
        /// Hides this instance.
        /// </summary>
        void Hide();
    }
}
