// Stand-in for UnityEngine.Material (Unity engine).
namespace UnityEngine
{
    public class Material : Object
    {
        internal Material()
        {
        }

        public Texture mainTexture { get; set; }
    }
}
