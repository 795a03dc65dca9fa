// Stand-in for Vuforia.CloudRecoBehaviour (Vuforia AR SDK): initialises and starts recognition on its first Update.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class CloudRecoBehaviour : MonoBehaviour
    {
        internal readonly List<ICloudRecoEventHandler> Handlers = new List<ICloudRecoEventHandler>();
        private bool _initialized;

        public void RegisterEventHandler(ICloudRecoEventHandler handler) => Handlers.Add(handler);

        private void Awake() => VuforiaHost.CloudRecos.Add(this);

        private void Update()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            foreach (var handler in Handlers.ToArray())
            {
                handler.OnInitialized();
            }

            TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder.StartRecognition();
        }
    }
}
