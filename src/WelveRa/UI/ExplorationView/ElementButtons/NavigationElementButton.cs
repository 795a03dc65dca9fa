/*
 * Button for a navigation element, storing the element and callback given by Initialize and
 * passing the element to that callback on click.
 */
using System;
using WelveRa.DataModel.CaseElements;

namespace WelveRa.UI.ExplorationView.ElementButtons
{
    internal sealed class NavigationElementButton : ElementButtonBase
    {
        private NavigationElement _navigationElement;
        private Action<NavigationElement> _onNavigationButtonClicked;

        public void Initialize(NavigationElement navigationLocation, 
            Action<NavigationElement> onNavigationButtonClicked)
        {
            _navigationElement = navigationLocation;
            _onNavigationButtonClicked = onNavigationButtonClicked;
            // Names the GameObject after the element's runtime type, for example
            // Button_NavigationElement when the element is exactly that type.
            UpdateName(_navigationElement);
        }

        protected override void OnButtonClicked()
        {
            _onNavigationButtonClicked?.Invoke(_navigationElement);
        }
    }
}
