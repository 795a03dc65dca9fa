using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// A button listener set in the editor (a persistent call): survives Instantiate because its fields are cloned.
    /// </summary>
    internal sealed class PersistentCall : MonoBehaviour
    {
        public Button Button;
        public MonoBehaviour Target;
        public string Method;
        public bool Argument;

        private void Awake()
        {
            var method = Target.GetType().GetMethod(Method);
            var arguments = method.GetParameters().Length == 0 ? null : new object[] { Argument };
            Button.onClick.AddListener(() => method.Invoke(Target, arguments));
        }
    }
}
