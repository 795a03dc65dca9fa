// Stand-in for UnityEngine.UI.Text (Unity engine).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private int _fontSize = 14;

        public string text
        {
            get => _text;
            // Null is stored as given here, whereas Unity's Text turns a null assignment into an
            // empty string.
            set => _text = value;
        }

        public int fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }
    }
}
