/*
 * A debug aid that logs a prompt at start, then logs DownloadUtil.CheckInternetConnection's result
 * on each T key press.
 */
using WelveRa.Backend;
using UnityEngine;

namespace WelveRa
{
    public class InternetConnectivityTest : MonoBehaviour
    {
        void Start()
        {
            Debug.Log(GetType().Name + ": Press T");
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                Debug.Log(DownloadUtil.CheckInternetConnection());
            }
        }
    }
}
