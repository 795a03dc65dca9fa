/*
 * A mutable record of one sender's latest pose, names and pointer state, keyed by sender and
 * stamped each time it is refreshed.
 */
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    public class AvatarDataContainer
    { 
        public string Key;
        public long LastUpdatedTimestamp;
        public string CaseName;
        public string UserName;
        public Vector3 Position;
        public Quaternion Rotation;
        public bool PointerState;
    }
}
