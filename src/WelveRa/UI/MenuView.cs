using UnityEngine;

namespace WelveRa.UI
{
    /// <summary>
    /// A full-screen view. Showing it makes it the active view of its UserInterface, starts the
    /// loading state and sets the top-bar title; the loading state ends with OnLoadingFinished.
    /// </summary>
    public class MenuView : MonoBehaviour, IMenuView
    {
        [SerializeField] private string _topbarTitle = string.Empty;

        public virtual void Show()
        {
            gameObject.SetActive(true);
            GetComponentInParent<UserInterface>().SetActiveView(this);

            LoadingScreen.Show();
            TopbarMenu.SetTitle(GetTopbarTitle());
            ShowTopBar();
        }

        public void Hide()
        {
            HideView();
            gameObject.SetActive(false);
        }

        protected virtual void HideView()
        {
            gameObject.SetActive(false);
        }

        protected virtual string GetTopbarTitle()
        {
            return _topbarTitle;
        }

        protected void OnLoadingFinished()
        {
            LoadingScreen.Hide();
        }

        protected void ShowTopBar()
        {
            TopbarMenu.Show();
        }

        protected void HideTopBar()
        {
            TopbarMenu.Hide();
        }
    }
}
