/*
 * Places clickable markers over the 3D view for each element of a case and keeps them aligned with
 * the camera. Show(case, container) destroys the previous buttons, caches the universal marker's
 * transform and a zoom range scaled by it, then spawns one prefab per equirectangular, info and
 * navigation element and wires its click to the matching view or handler. Every frame, Update
 * projects each button's stored world position, scaled by the marker's y scale, to the screen. It
 * then reorders siblings so nearer buttons draw on top and sizes the buttons by distance. Hide
 * also closes any open info panel.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;
using WelveRa.DataModel.AssetContainers;
using WelveRa.DataModel.CaseElements;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using WelveRa.UI.EquirectangularView;
using WelveRa.UI.ExplorationView.ElementButtons;
using WelveRa.UI.NavigationView;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.ExplorationView
{
    internal sealed class ElementButtonHandler : MenuElement
    {
        [Header("Dependencies")]
        [SerializeField]
        private InfoElementDisplayHandler _infoElementDisplayHandler;

        [SerializeField] private NavigationView.NavigationView _navigationView;
        [SerializeField] private EquirectangularView.EquirectangularView _equirectangularView;

        [Header("Prefabs - Element Buttons")]
        [SerializeField]
        private GameObject _equirectangularButton;
        [SerializeField]
        private GameObject _infoLocationButton;
        [SerializeField]
        private GameObject _viewLocationButton;

        /// <summary>
        /// Owns every spawned button: the Spawn methods fill it, DestroyAndClearButtons destroys
        /// and empties it, and each frame walks it for position, draw order and scale.
        /// </summary>
        private readonly List<ElementButtonBase> _elementButtons = new List<ElementButtonBase>();
        private ICase _activeCase;
        private Transform _universalMarker;
        /// <summary>
        /// Case zoom range multiplied by the marker's y scale, so it is in the same units as the
        /// camera distances it clamps.
        /// </summary>
        private Range _zoomRange;

        /// <summary>
        /// Smallest button scale; UpdateButtonScale adds up to 0.75 on top, so scales run from 0.25
        /// to 1.
        /// </summary>
        private const float ScaleMin = 0.25f;
        
        public void Show(ICase @case, ICaseAssetContainer caseAssetContainer)
        {
            // Old buttons are removed first so buttons of a previous case do not stay on screen or
            // in the per-frame list.
            DestroyAndClearButtons();

            _activeCase = @case;
            
            var mixedReality = ServiceLocator.GetMixedRealityService();
            _universalMarker = mixedReality.GetUniversalMarkerObject().transform;
            // Needs _activeCase and _universalMarker set above, and is computed before spawning so
            // the Show call below can already scale the new buttons.
            _zoomRange = CalculateScaledZoomRange();
            
            SpawnElementButtons(caseAssetContainer);
            Show();
        }

        public override void Show()
        {
            // Positions and scales are applied before base.Show, so buttons already sit at their
            // projected place and size when the element is shown.
            UpdateButtonPositions();
            UpdateButtonScales();
            base.Show();
        }

        private Range CalculateScaledZoomRange()
        {
            // Example: a case range of 1 to 8 with a marker y scale of 0.5 gives 0.5 to 4.
            var zoomRange = _activeCase.ZoomRange;
            return new Range(zoomRange.Min * _universalMarker.localScale.y, zoomRange.Max * _universalMarker.localScale.y);
        }

        public override void Hide()
        {
            base.Hide();
            // Closing this also hides any open info display, which takes its connecting line with
            // it.
            _infoElementDisplayHandler.Reset();
        }
        
        private void DestroyAndClearButtons()
        {
            foreach (var button in _elementButtons)
            {
                Destroy(button.gameObject);
            }

            _elementButtons.Clear();
        }

        private void SpawnElementButtons(ICaseAssetContainer caseAssetContainer)
        {
            var caseElements = caseAssetContainer.GetCaseElements();
            // A container without elements leaves the handler with no buttons; Show still runs.
            if (caseElements == null)
                return;

            SpawnEquirectangularIcons(caseElements.EquirectangularElements);

            SpawnInfoIcons(caseElements.InfoElements);

            SpawnNavigationIcons(caseElements.NavigationElements);
        }

        private void CalculateAndSetElementButtonWorldPosition(ICaseElement caseElement,
            ElementButtonBase button)
        {
            // The position is stored unscaled; UpdatePosition applies the marker scale each frame,
            // so a changed marker scale takes effect without respawning.
            button.SetWorldPosition(caseElement.GetPosition());
        }

        private void SpawnEquirectangularIcons(
            IEnumerable<EquirectangularElement> equirectangularElements)
        {
            if (equirectangularElements == null)
            {
                return;
            }

            foreach (var equirectangularElement in equirectangularElements)
            {
                // Instantiated under this RectTransform with worldPositionStays false, so the
                // local coordinates set in UpdatePosition are in this rect's space.
                var equirectangularGO =
                    Instantiate(_equirectangularButton, transform, false);
                var equirectangular =
                    equirectangularGO.GetComponent<EquirectangularElementButton>();
                // Initialize stores the element and callback; a later click calls
                // OnEquirectangularButtonClicked with this element.
                equirectangular.Initialize(equirectangularElement, OnEquirectangularButtonClicked);
                CalculateAndSetElementButtonWorldPosition(equirectangularElement, equirectangular);

                _elementButtons.Add(equirectangular);
            }
        }

        private void OnEquirectangularButtonClicked(EquirectangularElement equirectangularElement)
        {
            _equirectangularView.ShowElement(equirectangularElement);
        }

        private void SpawnInfoIcons(IEnumerable<InfoElement> infoElements)
        {
            if (infoElements == null)
            {
                return;
            }

            foreach (var infoLocation in infoElements)
            {
                var infoGO = Instantiate(_infoLocationButton, transform, false);
                var info = infoGO.GetComponent<InfoElementButton>();
                // The info button passes itself along on click so the display can fly out from it
                // and draw its line to it.
                info.Initialize(infoLocation, OnInfoButtonClicked);
                CalculateAndSetElementButtonWorldPosition(infoLocation, info);

                _elementButtons.Add(info);
            }
        }

        private void OnInfoButtonClicked(InfoElement infoElement, ElementButtonBase elementButtonBase)
        {
            _infoElementDisplayHandler.SetNew(infoElement, elementButtonBase);
        }

        private void SpawnNavigationIcons(IEnumerable<NavigationElement> navigationElements)
        {
            if (navigationElements == null)
            {
                return;
            }

            foreach (var navigationLocation in navigationElements)
            {
                var navigationGO = Instantiate(_viewLocationButton, transform, false);
                var navigation = navigationGO.GetComponent<NavigationElementButton>();
                navigation.Initialize(navigationLocation, OnNavigationButtonClicked);
                CalculateAndSetElementButtonWorldPosition(navigationLocation, navigation);

                _elementButtons.Add(navigation);
            }
        }

        private void OnNavigationButtonClicked(NavigationElement navigationElement)
        {
            // Uses the case cached in Show, so navigation opens within the case whose buttons are
            // displayed.
            _navigationView.ShowNavigationView(_activeCase, navigationElement);
        }

        private void Update()
        {
            // Nothing to update until buttons have been spawned.
            if (_elementButtons == null || _elementButtons.Count <= 0)
                return;

            UpdateButtonPositions();
            UpdateElementDrawOrder();
            UpdateButtonScales();
        }

        private void UpdateButtonPositions()
        {
            foreach (var button in _elementButtons)
            {
                UpdatePosition(button);
            }
        }

        private void UpdatePosition(ElementButtonBase buttonBase)
        {
            // Only the y component of the marker scale is used, applied to all three axes.
            var positionInWorld = buttonBase.GetWorldPosition() * _universalMarker.localScale.y;
            var positionOnScreen = Camera.main.WorldToScreenPoint(positionInWorld);
            // Default far outside the rect: points behind the camera (z <= 0) keep this value, so
            // the button is moved off screen instead of onto a mirrored screen point.
            var localPositionInUI = Vector2.one * -10000.0f;

            if (positionOnScreen.z > 0)
            {
                // A null camera is what RectTransformUtility expects for a screen-space overlay
                // canvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    (RectTransform) transform,
                    positionOnScreen,
                    null,
                    out localPositionInUI);
            }

            buttonBase.transform.localPosition = localPositionInUI;
        }

        private void UpdateElementDrawOrder()
        {
            // Sort uses ElementButtonBase.CompareTo, nearest first. Moving each button in that
            // order to first sibling leaves the farthest first and the nearest last, and later
            // siblings draw on top. Example: distances 3, 7, 5 sort to 3, 5, 7, and after the loop
            // the sibling order is 7, 5, 3.
            _elementButtons.Sort();
            foreach (var button in _elementButtons)
            {
                button.transform.SetAsFirstSibling();
            }
        }

        private void UpdateButtonScales()
        {
            foreach (var button in _elementButtons)
            {
                UpdateButtonScale(button);
            }
        }

        private void UpdateButtonScale(ElementButtonBase elementButtonBase)
        {
            var distance = elementButtonBase.DistanceToCamera;
            // Example with a scaled range of 2 to 10: distance 6 gives t = 0.5 and scale 0.625;
            // distance 12 clamps to 10, t = 0, scale 0.25; distance 1 clamps to 2, t = 1, scale 1.
            var clampedDistance = Mathf.Clamp(distance, _zoomRange.Min, _zoomRange.Max);
            // Max and Min are passed in this order so t is 1 at the near end and 0 at the far end,
            // making closer buttons larger.
            var t = Mathf.InverseLerp(_zoomRange.Max, _zoomRange.Min, clampedDistance);

            var scale = ScaleMin + t * 0.75f;
            elementButtonBase.transform.localScale = Vector3.one * scale;
        }
    }
}
