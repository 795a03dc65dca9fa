using UnityEngine;

namespace WelveRa.UI
{
    /// <summary>
    /// A piece of UI that is shown and hidden by activating and deactivating its GameObject.
    /// </summary>
    public class MenuElement : MonoBehaviour, IMenuElement
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(bool show)
        {
            if (show)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }
}
