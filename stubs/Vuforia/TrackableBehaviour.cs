// Stand-in for Vuforia.TrackableBehaviour (Vuforia AR SDK); the host sets the status (VuforiaHost).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NOT_FOUND,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        private readonly List<ITrackableEventHandler> _handlers = new List<ITrackableEventHandler>();
        private Status _status;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!_handlers.Contains(handler))
            {
                _handlers.Add(handler);
            }
        }

        /// <summary>
        /// The status changes only when VuforiaHost calls this, not from camera frames as in
        /// Vuforia.
        /// </summary>
        internal void SetStatus(Status status)
        {
            var previous = _status;
            _status = status;
            foreach (var handler in _handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, status);
            }
        }
    }
}
