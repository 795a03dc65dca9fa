/*
 * Creates one poster per info element under the first child of a given model, tracks them in a
 * list, and destroys them all when the menu is hidden. Posters from repeated SpawnPosters calls
 * accumulate until Hide runs.
 */
using System.Collections.Generic;
using WelveRa.DataModel.CaseElements;
using UnityEngine;

namespace WelveRa.UI.NavigationView
{
    internal sealed class InfoElementPosterHandler : MenuElement
    {
        [SerializeField] private GameObject _infoElementPosterPrefab;
        private readonly List<InfoElementPoster> _infoElementPosters = new List<InfoElementPoster>();
        
        public void SpawnPosters(IEnumerable<IInfoElement> infoElements, GameObject activeModel)
        {
            // A null sequence returns before Show, leaving the menu's visibility unchanged.
            if (infoElements == null) return;
            Show();
            foreach (var infoElement in infoElements)
            {
                SpawnPoster(infoElement,activeModel);
            }
        }

        private void SpawnPoster(IInfoElement infoElement, GameObject parent)
        {
            // The parent must have at least one child; passing false places the poster by its
            // prefab-local transform relative to that child.
            var posterObject = Instantiate(_infoElementPosterPrefab, parent.transform.GetChild(0), false);
            var poster = posterObject.GetComponent<InfoElementPoster>();
            poster.SetContent(infoElement);
            _infoElementPosters.Add(poster);
        }

        public override void Hide()
        {
            base.Hide();
            DestroyPostersAndClearList();
        }

        private void DestroyPostersAndClearList()
        {
            foreach (var poster in _infoElementPosters)
            {
                Destroy(poster.gameObject);
            }
            // Clearing after destruction stops a later Hide from destroying the same posters
            // again.
            _infoElementPosters.Clear();
        }
    }
}
