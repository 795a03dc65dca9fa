/*
 * Wires its Button, found even on inactive children, to the ExplorationView above it so a click
 * opens the geo-position view.
 */
using UnityEngine.UI;

namespace WelveRa.UI.ExplorationView
{
    internal sealed class GeoPositionButton : MenuElement
    {
        private void Start()
        {
            var explorationView = transform.GetComponentInParent<ExplorationView>();
            var button = GetComponentInChildren<Button>(true);
            button.onClick.AddListener(explorationView.ActivateGeoPositionView);
        }
    }
}
