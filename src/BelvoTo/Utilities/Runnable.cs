using System.Collections;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Lets code outside MonoBehaviours run coroutines, on a hidden host object that survives scene
    /// loads and is created again if it was destroyed.
    /// </summary>
    public static class Runnable
    {
        private static RunnableHost _host;

        public static void Run(IEnumerator routine)
        {
            if (_host == null)
            {
                var hostObject = new GameObject("Runnable");
                Object.DontDestroyOnLoad(hostObject);
                _host = hostObject.AddComponent<RunnableHost>();
            }

            _host.StartCoroutine(routine);
        }

        private sealed class RunnableHost : MonoBehaviour
        {
        }
    }
}
