/*
 * Shows the loading screen and loads the Main scene additively. On the first sceneLoaded event it
 * unsubscribes and destroys its own game object, so the handler runs once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BelvoTo.Events;
using WelveRa.UI;
using Vuforia;

namespace WelveRa
{
    internal sealed class MainLoader : MonoBehaviour
    {
        private void Start()
        {
            LoadingScreen.Show();
            SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
            SceneManager.LoadSceneAsync((int) Scenes.Main, LoadSceneMode.Additive);
        }

        private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            SceneManager.sceneLoaded -= SceneManagerOnSceneLoaded;
            Destroy(gameObject);
        }
    }
}
