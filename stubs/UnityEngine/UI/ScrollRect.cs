// Stand-in for UnityEngine.UI.ScrollRect (Unity engine).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
    }
}
