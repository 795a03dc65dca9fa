/*
 * Draws a single line between two RectTransforms, recomputed every frame from their local
 * positions; BeginNew switches the endpoints and shows it.
 */
using UnityEngine;

namespace WelveRa.UI.ExplorationView
{
    public sealed class InfoElementLineHandler : MenuElement
    {
        [SerializeField] private RectTransform _lineRectTransform;

        private RectTransform _from;
        private RectTransform _to;

        private void Start()
        {
            Hide();
        }

        public void BeginNew(RectTransform from, RectTransform to)
        {
            _from = from;
            _to = to;
            ResetLine();
            Show();
        }

        private void ResetLine()
        {
            // Collapses the line at the origin so the previous line's geometry is not carried
            // over.
            UpdateLine(Vector2.zero, Vector2.zero);
        }

        private void Update()
        {
            UpdateLine(_from.localPosition, _to.localPosition);
        }

        /// <summary>
        /// Centers the line between the points, sets its height to their distance and turns its up
        /// axis toward the second point; for points (0,0) and (0,100) it sits at (0,50) with height
        /// 100.
        /// </summary>
        private void UpdateLine(Vector2 rectPos1, Vector2 rectPos2)
        {
            var middle = (rectPos1 + rectPos2) * 0.5f;
            _lineRectTransform.localPosition = middle;

            var distance = Vector2.Distance(rectPos1, rectPos2);
            _lineRectTransform.sizeDelta = new Vector2(_lineRectTransform.sizeDelta.x, distance);

            _lineRectTransform.up = rectPos2 - middle;
        }
    }
}
