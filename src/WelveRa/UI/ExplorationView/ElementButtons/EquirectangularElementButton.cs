/*
 * Button for an equirectangular element: it remembers the element and callback given by Initialize
 * and hands the element back through that callback when clicked.
 */
using System;
using WelveRa.DataModel.CaseElements;

namespace WelveRa.UI.ExplorationView.ElementButtons
{
    internal sealed class EquirectangularElementButton : ElementButtonBase
    {
        private EquirectangularElement _equirectangularElement;
        private Action<EquirectangularElement> _onEquirectangularButtonClicked;

        public void Initialize(EquirectangularElement equirectangularElement,
            Action<EquirectangularElement> onEquirectangularButtonClicked)
        {
            _equirectangularElement = equirectangularElement;
            _onEquirectangularButtonClicked = onEquirectangularButtonClicked;
            UpdateName(equirectangularElement);
        }

        protected override void OnButtonClicked()
        {
            // Does nothing if no callback has been supplied.
            _onEquirectangularButtonClicked?.Invoke(_equirectangularElement);
        }
    }
}
