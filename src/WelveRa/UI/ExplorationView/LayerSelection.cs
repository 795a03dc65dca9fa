/*
 * Expandable list with one toggle per case layer. SetLayers rebuilds the toggles and hides the
 * whole object when there are no layers. The expand toggle opens or closes the list by animating
 * the scroll view's minimum height between 0 and SCROLL_VIEW_MAX_HEIGHT, driven by Update over
 * _openCloseDuration seconds.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.ExplorationView
{
    public class LayerSelection : MonoBehaviour
    {
        [SerializeField] private GameObject _layerTogglePrefab;
        [SerializeField] private Toggle _expandToggle;
        [SerializeField] private LayoutElement _scrollViewLayoutElement;
        [SerializeField] private Transform _contentRect;
        private readonly List<LayerToggle> _activeToggles = new List<LayerToggle>();
        private const float SCROLL_VIEW_MAX_HEIGHT = 300f;

        /// <summary>
        /// Animation progress from 0 to 1; at 1 or more Update does nothing, so starting at 1 means
        /// no animation runs.
        /// </summary>
        private float _step = 1;
        /// <summary>
        /// Start and end heights of the current animation.
        /// </summary>
        private float _startValue;
        private float _targetValue;

        [SerializeField] private float _openCloseDuration = 0.8f;

        private void Start()
        {
            _expandToggle.onValueChanged.AddListener(OnExpandToggleClicked);
        }

        private void OnExpandToggleClicked(bool isOn)
        {
            if (isOn)
            {
                OpenSelectionList();
            }
            else
            {
                CloseSelectionList();
            }
        }

        public void SetLayers(ILayer[] layers, Action<bool, ILayer> onLayerValueChangeAction)
        {
            Reset();

            if (layers == null || layers.Length < 1)
            {
                // With no layers the whole selection is hidden; Reset has already removed the old
                // toggles.
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            foreach (var layer in layers)
            {
                SpawnToggle(layer, onLayerValueChangeAction);
            }
        }

        private void SpawnToggle(ILayer layer, Action<bool, ILayer> onLayerValueChangeAction)
        {
            var layerToggleGO = Instantiate(_layerTogglePrefab, _contentRect, false);
            var toggle = layerToggleGO.GetComponent<LayerToggle>();
            toggle.SetLayer(layer, onLayerValueChangeAction);
            _activeToggles.Add(toggle);
        }

        private void OpenSelectionList()
        {
            // Starts from the current height, so reversing midway continues from where the list
            // is.
            AnimateFloat(_scrollViewLayoutElement.minHeight, SCROLL_VIEW_MAX_HEIGHT);
        }

        private void CloseSelectionList(bool isInstant = false)
        {
            if (isInstant)
            {
                // Setting isOn fires OnExpandToggleClicked, which starts an animated close; Reset
                // therefore sets _step back to 1 after this runs.
                _expandToggle.isOn = false;
                _scrollViewLayoutElement.minHeight = 0;
                return;
            }

            AnimateFloat(_scrollViewLayoutElement.minHeight, 0);
        }

        private void AnimateFloat(float from, float to)
        {
            _startValue = from;
            _targetValue = to;
            // Setting progress to 0 restarts the animation in Update; a new call replaces one
            // still running.
            _step = 0;
        }

        private void Update()
        {
            if (_step >= 1)
                return;

            // Example: with a duration of 0.8 at 60 frames per second, each frame adds about
            // 0.021, so the animation takes about 48 frames; Mathf.Lerp clamps the step, so
            // overshooting 1 ends exactly at the target.
            _step += Time.deltaTime / _openCloseDuration;
            var value = Mathf.Lerp(_startValue, _targetValue, _step);

            _scrollViewLayoutElement.minHeight = value;
        }

        private void Reset()
        {
            CloseSelectionList(true);
            // Stops any running animation, also the one the instant close starts, so it holds.
            _step = 1;

            foreach (var activeToggle in _activeToggles)
            {
                // Toggles are destroyed, not reused, so each SetLayers builds a fresh set.
                Destroy(activeToggle.gameObject);
            }

            _activeToggles.Clear();
        }
    }
}
