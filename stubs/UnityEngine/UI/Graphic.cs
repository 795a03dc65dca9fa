// Stand-in for UnityEngine.UI.Graphic (Unity engine).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = new Color(1f, 1f, 1f, 1f);

        public Color color
        {
            get => _color;
            set => _color = value;
        }
    }
}
