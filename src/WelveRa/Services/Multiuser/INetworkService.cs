using System;

using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    /// <summary>
    /// Defines an interface of the Network Service.
    /// </summary>
    public interface INetworkService
    {
        /// <summary>
        /// Broadcasts a meesaga on the selected case server.
        /// </summary>
        /// <param name="caseName">Name of the case server to broadcast on.</param>
        /// <param name="userName">Name of user to be displayed.</param>
        /// <param name="position">Position of the user avata.</param>
        /// <param name="rotation">Gaze direction of the user avatar.</param>
        /// <param name="pointerState">State of the user pointer.</param>
        void BroadcastMessage(string caseName, string userName, Vector3 position, Quaternion rotation, bool pointerState);

        /// <summary>
        /// Braodcasts a disconnect message to other users.
        /// </summary>
        void BroadcastDisconnect();

        /// <summary>
        /// Starts listening.
        /// </summary>
        /// <param name="caseName">The name of the case server to start listening for.</param>
        /// <param name="avatarPrefab">The prefab of the avatar to instantiate for the user.</param>
        void StartListening(string caseName, GameObject avatarPrefab);

        /// <summary>
        /// Stops listening.
        /// </summary>
        void StopListening();

        /// <summary>
        /// Adds the local avatar. This is the users own avatar, which is shared with others.
        /// </summary>
        /// <param name="prefab">The avatar prefab.</param>
        /// <param name="position">Position to instantiate the avatar at.</param>
        /// <param name="rotation">The initial rotation of the avatar.</param>
        /// <param name="userName">Name of the local user.</param>
        /// <param name="onPointerChanged">Callback for when the user changes pointer.</param>
        void AddLocalAvatar(GameObject prefab, Vector3 position, Quaternion rotation, string userName, ref Action<bool> onPointerChanged);

        /// <summary>
        /// Changes the name of the local user.
        /// </summary>
        /// <param name="userName">Name of the user to set.</param>
        void ChangeLocalUserName(string userName);
    }
}
