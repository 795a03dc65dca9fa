/*
 * Keeps at most one info display open: SetNew hides the current display and spawns a fresh one
 * from the prefab, passing the shared line handler to it.
 */
using WelveRa.DataModel.CaseElements;
using WelveRa.UI.ExplorationView.ElementButtons;
using UnityEngine;

namespace WelveRa.UI.ExplorationView
{
    public class InfoElementDisplayHandler : MenuElement
    {
        [SerializeField]
        private InfoElementLineHandler _infoElementLineHandler;
        
        [SerializeField]
        private GameObject _infoElementDisplayPrefab;
        
        private InfoElementDisplay _activeElementDisplay;
        
        public void SetNew(IInfoElement infoElement, ElementButtonBase elementButtonBase)
        {
            // The old display must be hidden first: its Hide also hides the shared line, so doing
            // it after spawning would hide the new display's line.
            Reset();
            SpawnNewDisplay(infoElement, elementButtonBase);
        }
        
        private void SpawnNewDisplay(IInfoElement infoElement, ElementButtonBase elementButtonBase)
        {
            var infoElementDisplayGO = Instantiate(_infoElementDisplayPrefab, transform, false);
            _activeElementDisplay = infoElementDisplayGO.GetComponent<InfoElementDisplay>();
            _activeElementDisplay.SetInfoElementAndShow(infoElement, elementButtonBase, _infoElementLineHandler);
        }

        public void Reset()
        {
            if (_activeElementDisplay != null)
            {
                _activeElementDisplay.Hide();
            }

            // Hidden displays destroy themselves after their animation, so only the reference is
            // dropped here.
            _activeElementDisplay = null;
        }
    }
}
