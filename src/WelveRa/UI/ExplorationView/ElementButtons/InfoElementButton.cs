/*
 * Button for an info element; on click it passes both its element and itself to the callback, so
 * the receiver knows which button opened the display.
 */
using System;
using WelveRa.DataModel.CaseElements;

namespace WelveRa.UI.ExplorationView.ElementButtons
{
    internal sealed class InfoElementButton : ElementButtonBase
    {
        private InfoElement _infoElement;
        private Action<InfoElement, ElementButtonBase> _onInfoButtonClicked;

        public void Initialize(InfoElement infoElement,
            Action<InfoElement, ElementButtonBase> onInfoButtonClicked)
        {
            _infoElement = infoElement;
            _onInfoButtonClicked = onInfoButtonClicked;
            UpdateName(infoElement);
        }

        protected override void OnButtonClicked()
        {
            _onInfoButtonClicked?.Invoke(_infoElement, this);
        }
    }
}
