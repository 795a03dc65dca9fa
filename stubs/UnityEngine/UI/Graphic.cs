// Stand-in for UnityEngine.UI.Graphic (Unity engine).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }
}
