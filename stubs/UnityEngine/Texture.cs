// Stand-in for UnityEngine.Texture (Unity engine).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }
}
