// Stand-in for UnityEngine.SceneManagement.SceneManager, Scene and LoadSceneMode (Unity engine); scenes are registered through Host.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            Host.Post(() =>
            {
                try
                {
                    Engine.LoadScene(sceneBuildIndex, mode);
                }
                finally
                {
                    operation.isDone = true;
                }
            });
            return operation;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void ClearSceneLoaded() => sceneLoaded = null;
    }

    public struct Scene
    {
        internal Scene(int buildIndex, string name)
        {
            this.buildIndex = buildIndex;
            this.name = name;
        }

        public int buildIndex { get; }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}
