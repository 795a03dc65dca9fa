// Stand-in for UnityEngine.Renderer (Unity engine).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        private Material _material;

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Material material => _material ?? (_material = new Material());
    }
}
