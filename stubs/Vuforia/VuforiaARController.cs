// Stand-in for Vuforia.VuforiaARController (Vuforia AR SDK): the engine "starts" on the next frame.
using System;
using UnityEngine;

namespace Vuforia
{
    public class VuforiaARController
    {
        public enum WorldCenterMode
        {
            SPECIFIC_TARGET
        }

        public static VuforiaARController Instance { get; } = new VuforiaARController();

        private VuforiaARController()
        {
        }

        public void RegisterVuforiaStartedCallback(Action callback) => Host.Post(callback);
    }
}
