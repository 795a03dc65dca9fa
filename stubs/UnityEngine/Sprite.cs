// Stand-in for UnityEngine.Sprite (Unity engine).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite(Texture2D texture)
        {
            this.texture = texture;
        }

        public Texture2D texture { get; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored here, whereas Unity uses them to crop the texture and
            // place the sprite's origin.
            return new Sprite(texture);
        }
    }
}
