// Stand-in for UnityEngine.UI.InputField (Unity engine).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] private string _text = "";

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }
    }
}
