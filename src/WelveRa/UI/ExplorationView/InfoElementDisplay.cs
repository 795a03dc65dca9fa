/*
 * Panel that shows an info element's header and body, tied to the button that opened it.
 * SetInfoElementAndShow records the panel's spawned position as the target, fills the texts and
 * calls Show. Show draws the connecting line and tweens the panel from the button's position and
 * from zero scale to full size. A click on the panel calls Hide, which hides the line and shrinks
 * the panel to zero before destroying its GameObject.
 */
using WelveRa.DataModel.CaseElements;
using WelveRa.UI.ExplorationView.ElementButtons;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities.Animation;

namespace WelveRa.UI.ExplorationView
{
    public class InfoElementDisplay : MenuElement
    {
        [SerializeField] private Text _header;
        [SerializeField] private Text _body;

        private Vector3 _targetPosition;
        private IInfoElement _infoElement;
        private ElementButtonBase _elementButtonBase;
        private InfoElementLineHandler _infoElementLineHandler;

        private readonly Vector3Tweener _scaleTweener = new Vector3Tweener();
        private readonly Vector3Tweener _positionTweener = new Vector3Tweener();

        public void SetInfoElementAndShow(IInfoElement infoElement, ElementButtonBase elementButtonBase,
            InfoElementLineHandler infoElementLineHandler)
        {
            // The position the prefab was instantiated at becomes the end point of the fly-in
            // tween.
            _targetPosition = transform.localPosition;
            _infoElement = infoElement;
            _elementButtonBase = elementButtonBase;
            _infoElementLineHandler = infoElementLineHandler;

            _header.text = _infoElement.GetHeader().ToUpper();
            _body.text = _infoElement.GetBody().ToUpper();

            var button = GetComponent<Button>();
            // Clicking the panel itself closes it.
            button.onClick.AddListener(Hide);

            Show();
        }

        public override void Show()
        {
            // Starts at zero scale so it does not appear at full size before the scale tween runs.
            transform.localScale = Vector3.zero;

            var from = (RectTransform) _elementButtonBase.transform;
            var to = (RectTransform) transform;
            _infoElementLineHandler.BeginNew(from, to);

            base.Show();

            // The panel flies from the button's local position to the target.
            var startPos = _elementButtonBase.transform.localPosition;
            _positionTweener.Start(startPos, _targetPosition, OnPositionProgress);

            _scaleTweener.Start(Vector3.zero, Vector3.one, OnScaleProgress);
        }

        private void OnPositionProgress(Vector3 position)
        {
            transform.localPosition = position;
        }

        private void OnScaleProgress(Vector3 scale)
        {
            transform.localScale = scale;
        }

        public override void Hide()
        {
            _infoElementLineHandler.Hide();
            // The GameObject is destroyed only when the shrink tween completes, so it stays in the
            // scene while animating out.
            _scaleTweener.Start(transform.localScale, Vector3.zero, OnScaleProgress, OnHideFinished);
        }

        private void OnHideFinished()
        {
            Destroy(gameObject);
        }
    }
}
