// Stand-in for UnityEngine.UI.LayoutElement (Unity engine).
namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
        [SerializeField] private float _minHeight = -1f;

        public float minHeight
        {
            get => _minHeight;
            set => _minHeight = value;
        }
    }
}
