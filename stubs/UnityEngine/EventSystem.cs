// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine); pointer-over-UI answer comes from Host.PointerOverUI.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
            set => _current = value;
        }

        public bool IsPointerOverGameObject() => Host.PointerOverUI;

        public bool IsPointerOverGameObject(int pointerId) => Host.PointerOverUI;

        private void OnEnable() => _current = this;
    }
}
