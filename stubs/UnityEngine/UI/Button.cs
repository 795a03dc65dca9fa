// Stand-in for UnityEngine.UI.Button (Unity engine).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
