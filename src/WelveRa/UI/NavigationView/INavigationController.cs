namespace WelveRa.UI.NavigationView
{
	/// <summary>
	/// Defines an interface for navigation controllers.
	/// </summary>
    public interface INavigationController
    {
		/// <summary>
		/// Updates the rotation of the object being controlled.
		/// </summary>
		void UpdateRotation();

		/// <summary>
		/// Updates the position of the object being controlled.
		/// </summary>
		void UpdatePosition();
	}
}
