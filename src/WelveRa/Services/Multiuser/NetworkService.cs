/*
 * Joins broadcaster, listener and avatar visualizer behind INetworkService. StartListening starts
 * the listener, builds a visualizer and runs a coroutine that passes the listener's records to the
 * visualizer on every fixed update. Listening is marked by the visualizer being present, so
 * StopListening clearing it also ends the coroutine's loop.
 */
using System;
using System.Collections;
using UnityEngine;
using BelvoTo.Utilities;

namespace WelveRa.Services.Multiuser
{
    internal sealed class NetworkService : INetworkService
    {
        private readonly NetworkBroadcaster _networkBroadcaster;
        private readonly NetworkListener _networkListener;
        private AvatarVisualizer _avatarVisualizer;

        public NetworkService()
        {
            _networkBroadcaster = new NetworkBroadcaster();
            _networkListener = new NetworkListener(NetworkConsts.BROADCAST_PORT, NetworkConsts.HEADER);
        }

        public void BroadcastMessage(string caseName, string userName, Vector3 position, Quaternion rotation, bool pointerState)
        {
            _networkBroadcaster.BroadcastMessage(caseName, userName, position, rotation, pointerState);
        }

        public void StartListening(string caseName, GameObject avatarPrefab)
        {
            // A second call while listening is ignored, even with a different case name.
            if (IsListening) { return; }

            _networkListener.StartListening(caseName);

            _avatarVisualizer = new AvatarVisualizer(avatarPrefab, caseName);

            Runnable.Run(Update());

            // Sends a first message with case "Wakeup" at once; listeners whose case has another
            // name ignore it and create no record.
            BroadcastMessage("Wakeup", string.Empty, Vector3.zero, Quaternion.identity, false);
        }

        private IEnumerator Update()
        {
            while (IsListening)
            {
                AvatarDataContainer[] containers = _networkListener.GetAvatarContainers();
                _avatarVisualizer.Update(containers);
                // Refreshes once per physics step, not once per rendered frame.
                yield return new WaitForFixedUpdate();
            }          
        }

        private bool IsListening => _avatarVisualizer != null;      

        public void StopListening()
        {
            // The listener is always stopped; the visualizer reset runs only if a visualizer
            // exists.
            _networkListener.StopListening();

            if (_avatarVisualizer == null) { return; }

            _avatarVisualizer.ResetVisualizer();
            _avatarVisualizer = null;
            
        }

        public void BroadcastDisconnect()
        {
            // Receivers remove their record for this device, because address, timestamp field and
            // device name match those in ordinary updates.
            BroadcastMessage(NetworkConsts.DISCONNECT_MESSAGE, string.Empty, Vector3.zero, Quaternion.identity, false);
        }

        public void AddLocalAvatar(GameObject prefab, Vector3 position, Quaternion rotation, string userName, ref Action<bool> onPointerChanged)
        {
            // Needs StartListening first; before that _avatarVisualizer is null.
            _avatarVisualizer.AddManuallyControlledAvatar(prefab, position, rotation, userName, ref onPointerChanged);
        }

        public void ChangeLocalUserName(string userName)
        {
            // Also needs StartListening first, for the same reason.
            _avatarVisualizer.ChangeManuallyControlledAvatarName(userName);
        }
    }
}
