/*
 * Common base for the element buttons: it wires the child Button's click to the abstract
 * OnButtonClicked and holds the element's world position as set by the handler. It also recomputes
 * the distance from that position to the main camera every frame, so the handler can sort and
 * scale buttons by it.
 */
using System;
using WelveRa.DataModel.CaseElements;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.ExplorationView.ElementButtons
{
    public abstract class ElementButtonBase : MonoBehaviour, IComparable
    {
        /// <summary>
        /// Read by the handler for draw order and scale; measured from the stored, unscaled
        /// position.
        /// </summary>
        public float DistanceToCamera { get; private set; }

        private Vector3 _worldPosition;

        private void Awake()
        {
            InitializeButton();
            UpdateDistanceToCamera();
        }

        private void InitializeButton()
        {
            // Takes the first Button found on this object or its active children; subclasses only
            // supply OnButtonClicked.
            var button = GetComponentInChildren<Button>();
            button.onClick.AddListener(OnButtonClicked);
        }

        protected abstract void OnButtonClicked();

        public void SetWorldPosition(Vector3 worldPosition)
        {
            _worldPosition = worldPosition;
        }

        public Vector3 GetWorldPosition()
        {
            return _worldPosition;
        }

        protected void UpdateName(ICaseElement caseElement)
        {
            name = $"Button_{caseElement.GetType().Name}";
        }

        private void Update()
        {
            UpdateDistanceToCamera();
        }

        private void UpdateDistanceToCamera()
        {
            DistanceToCamera = Vector3.Distance(_worldPosition, Camera.main.transform.position);
        }

        /// <summary>
        /// Nearer buttons first; two buttons at an equal distance compare equal.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null)
                return -1;

            if (other is ElementButtonBase otherButton)
            {
                return DistanceToCamera.CompareTo(otherButton.DistanceToCamera);
            }

            // A non-null value of another type raises ArgumentException, so a list being sorted
            // must hold only buttons.
            throw new ArgumentException("Object is not an ElementButtonBase");
        }
    }
}
