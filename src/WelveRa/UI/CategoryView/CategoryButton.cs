/*
 * One tile in the category grid. It shows a display name for a category, is not clickable when the
 * category's manifest is empty, and reports clicks back through a stored callback. The static name
 * mapper can also be called on its own.
 */
using System;
using JetBrains.Annotations;
using WelveRa.DataModel;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.CategoryView
{
    public sealed class CategoryButton : MenuElement
    {

        /// <summary>
        /// Names as they arrive on ICategory.Name. The switch matches them exactly and is
        /// case-sensitive.
        /// </summary>
        private const string OriginalCategoryBuildings = "Buildings";
        private const string OriginalCategoryEnergy = "Energy";
        private const string OriginalCategoryEnvironmentAndHealth = "Environment & Health";
        private const string OriginalCategoryPlanningAndUrbanDesign = "Planning & Urban Design";
        private const string OriginalCategoryTransport = "Transport";
        private const string OriginalCategoryWater = "Water";

        /// <summary>
        /// Shown text for each name above. Only Buildings and Planning &amp; Urban Design differ
        /// from their source names.
        /// </summary>
        private const string DisplayCategoryBuildings = "Building";
        private const string DisplayCategoryEnergy = "Energy";
        private const string DisplayCategoryEnvironmentAndHealth = "Environment & Health";
        private const string DisplayCategoryPlanningAndUrbanDesign = "Architecture and\nUrban Development";
        private const string DisplayCategoryTransport = "Transport";
        private const string DisplayCategoryWater = "Water";

        [SerializeField] private Text _headerText = null;
        
        private ICategory _category;
        private Action<ICategory> _onButtonClickedAction;
        
        public void SetCategory(ICategory category, Action<ICategory> onButtonClicked)
        {
            _category = category;
            _onButtonClickedAction = onButtonClicked;

            // A null category hides the whole tile, skipping the header and interactivity setup.
            if (_category == null)
            {
                gameObject.SetActive(false);
                return;
            }

            string displayName = ConvertCategoryToDisplayName(_category.Name);

            SetHeader(displayName);
            SetButtonInteractable(_category);
        }

        private void SetButtonInteractable(ICategory category)
        {
            Button button = GetComponentInChildren<Button>(true);
            // Empty categories keep the tile visible but not clickable.
            button.interactable = !category.GetManifest().IsEmpty;
        }

        private void SetHeader(string text)
        {
            _headerText.text = text;

            // Resize small if text is long
            if (text.Length > 25)
            {
                _headerText.fontSize = _headerText.fontSize - 3;
            }
        }

        /// <summary>
        /// Called by Unity's Button component from the editor.
        /// </summary>
        [UsedImplicitly]
        public void SelectCategory()
        {
            // Does nothing until SetCategory has stored a callback.
            _onButtonClickedAction?.Invoke(_category);
        }

        /// <summary>
        /// Unknown names are logged as errors and returned unchanged, so the tile shows the raw
        /// name.
        /// </summary>
        public static string ConvertCategoryToDisplayName(string realName)
        {
            string displayName = realName;

            switch (realName)
            {
                case OriginalCategoryBuildings:
                    displayName = DisplayCategoryBuildings;
                    break;
                case OriginalCategoryEnergy:
                    displayName = DisplayCategoryEnergy;
                    break;
                case OriginalCategoryEnvironmentAndHealth:
                    displayName = DisplayCategoryEnvironmentAndHealth;
                    break;
                case OriginalCategoryPlanningAndUrbanDesign:
                    displayName = DisplayCategoryPlanningAndUrbanDesign;
                    break;
                case OriginalCategoryTransport:
                    displayName = DisplayCategoryTransport;
                    break;
                case OriginalCategoryWater:
                    displayName = DisplayCategoryWater;
                    break;
                default:
                    Debug.LogError("Unknown Category: " + realName);
                    break;
            }

            return displayName;
        }
    }

}
