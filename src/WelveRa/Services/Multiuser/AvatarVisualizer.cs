/*
 * Keeps a pool of remote avatar instances in step with the listener's sender records. The pool
 * sits under an "Avatars" parent attached to the active model. Each Update grows the pool to the
 * record count, then binds record i to pooled avatar i: it activates new avatars at their first
 * pose and deactivates the surplus. It also creates the single locally controlled avatar, forwards
 * name changes to it, and on reset detaches the camera and destroys the parent together with every
 * avatar under it.
 */
using WelveRa.Interaction;
using WelveRa.Services.MixedReality;
using WelveRa.UI.NavigationView;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    /// <summary>
    /// Controls and visualizes the avatars based on the parsed client data.
    /// </summary>
    internal sealed class AvatarVisualizer
    {
        private readonly GameObject _avatarParent;
        private readonly GameObject _avatarPrefab;
        private readonly string _caseName;
        private Avatar _localAvatar;
        /// <summary>
        /// Only ever grows; avatars beyond the current record count are deactivated, not destroyed.
        /// </summary>
        private readonly List<Avatar> _objectPool;

        public AvatarVisualizer(GameObject avatarPrefab, string caseName)
        {
            _avatarPrefab = avatarPrefab;
            _caseName = caseName;
            _objectPool = new List<Avatar>();
            _avatarParent = new GameObject("Avatars");

            var mrService = ServiceLocator.GetMixedRealityService();

            if (mrService.GetUniversalMarkerObject().RequestActiveModel(out GameObject modelObject))
            {
                // Parenting under the model puts all avatars in the model's space, which is the
                // local space their positions are exchanged in.
                _avatarParent.transform.parent = modelObject.transform;
            }
            else
            {
                // On failure the parent stays at the scene root and setup carries on.
                UnityEngine.Debug.LogError("[AvatarVisualizer] Couldn't find model object.");
            }
        }

        public void Update(AvatarDataContainer[] avatarDataContainers)
        {
            FillAvatarObjectPool(avatarDataContainers.Length);
            UpdateAvatarObjects(avatarDataContainers);
        }

        private void FillAvatarObjectPool(int avatarCount)
        {
            while (_objectPool.Count < avatarCount)
            {
                // New avatars start inactive at the origin; UpdateAvatarObjects activates them
                // once there is data for them.
                var avatarObject = UnityEngine.Object.Instantiate(_avatarPrefab, _avatarParent.transform);
                avatarObject.transform.position = Vector3.zero;
                avatarObject.SetActive(false);

                var avatar = avatarObject.GetComponent<Avatar>();
                avatar.SetRemote(_caseName);

                _objectPool.Add(avatar);
            }
        }

        private void UpdateAvatarObjects(IList<AvatarDataContainer> avatars)
        {
            for (int i = 0; i < _objectPool.Count; i++)
            {
                var avatarComponent = _objectPool[i];

                // Binding is by array index, not by record key, so if the record list changes, a
                // pooled avatar can receive a different sender's data.
                if (i < avatars.Count)
                {
                    var data = avatars[i];

                    if (!avatarComponent.gameObject.activeSelf)
                    {
                        // A newly activated avatar is placed at the sample pose at once, so it
                        // does not ease in from an old position or the origin.
                        avatarComponent.transform.position = data.Position;
                        avatarComponent.transform.rotation = data.Rotation;
                        avatarComponent.gameObject.SetActive(true);
                    }

                    avatarComponent.SetTargetData(data);
                }
                else
                {
                    if (avatarComponent.gameObject.activeSelf)
                        avatarComponent.gameObject.SetActive(false);
                }
            }
        }

        public void AddManuallyControlledAvatar(GameObject prefab, Vector3 position, Quaternion rotation, string userName, ref Action<bool> onPointerChanged)
        {
            // The local avatar is kept out of the pool, so Update never feeds it network data.
            var instance = UnityEngine.Object.Instantiate(prefab, _avatarParent.transform);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            _localAvatar = instance.GetComponent<Avatar>();
            _localAvatar.SetClient(_caseName, userName, ref onPointerChanged);
        }    
        
        public void ResetVisualizer()
        {
            var camTransform = ServiceLocator.GetMixedRealityService().GetCameraTransform();
            // If there is no camera, nothing is reset, including the avatar parent.
            if (camTransform == null)
            {
                return;
            }

    
            // Unparenting first keeps the camera out of the hierarchy about to be destroyed, in
            // case it sits under it.
            camTransform.SetParent(null);
            camTransform.localScale = Vector3.one;

            ExplorationCamera.ResetTransform();

            _localAvatar = null;
            // Deactivated first so avatars vanish at once; Destroy itself completes at the end of
            // the frame.
            _avatarParent.SetActive(false);
            UnityEngine.Object.Destroy(_avatarParent);
        }

        public void ChangeManuallyControlledAvatarName(string userName)
        {
            // Does nothing before AddManuallyControlledAvatar or after a reset.
            if (_localAvatar == null)
            {
                return;
            }

            _localAvatar.UpdateLocalUserName(userName);
        }
    }
}
