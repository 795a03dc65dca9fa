/*
 * On start it fades the background, allows auto-rotation and stops the Vuforia device camera. On
 * destroy it stops the network service listening.
 */
using WelveRa.Services;
using WelveRa.UI;
using UnityEngine;
using Vuforia;

namespace WelveRa
{
    internal sealed class Main : MonoBehaviour
    {
        private void Start()
        {
            BackgroundHandler.FadeAway();

            Screen.orientation = ScreenOrientation.AutoRotation;
            CameraDevice.Instance.Stop();
        }

        private void OnDestroy()
        {
            ServiceLocator.GetNetworkService().StopListening();
        }
    }
}
