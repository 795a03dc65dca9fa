// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine); pointer-over-UI answer comes from Host.PointerOverUI.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public bool IsPointerOverGameObject() => Host.PointerOverUI;

        public bool IsPointerOverGameObject(int pointerId) => Host.PointerOverUI;

        private void OnEnable() => current = this;
    }
}
