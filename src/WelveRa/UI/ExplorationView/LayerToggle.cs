/*
 * One layer's toggle: SetLayer shows the layer title and subscribes to the Toggle, forwarding
 * every value change together with the layer to the given callback.
 */
using System;
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.ExplorationView
{
    public class LayerToggle : MonoBehaviour
    {
        [SerializeField] private Text _title;
        private ILayer _layer;
        private Action<bool, ILayer> _onTogglePressedAction;

        public void SetLayer(ILayer layer, Action<bool, ILayer> onToggleChangedAction)
        {
            _layer = layer;
            _onTogglePressedAction = onToggleChangedAction;

            _title.text = layer.GetTitle();

            var toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            // Skipped when no callback was given.
            _onTogglePressedAction?.Invoke(isOn, _layer);
        }
    }
}
