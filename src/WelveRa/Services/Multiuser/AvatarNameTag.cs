/*
 * Shows an avatar's name on a UI text label, hides it when the name is empty, and after each
 * frame's updates turns it toward the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.Services.Multiuser {
    public class AvatarNameTag : MonoBehaviour {

        [SerializeField]
        Text _text;

        public AvatarNameTag() {
        }

        public void SetName(string newName) {
            _text.text = newName;

            // Deactivating the GameObject also stops LateUpdate until a non-empty name is set.
            if (string.IsNullOrEmpty(newName)) {
                Hide();
            } else {
                Show();
            }
        }

        void LateUpdate() {
            FaceCamera();
        }

        private void FaceCamera() {
            Vector3 camPos = Camera.main.transform.position;
            // The label's own height replaces the camera's, so it turns only about the vertical
            // axis and stays upright.
            this.transform.LookAt(new Vector3(camPos.x, transform.position.y, camPos.z));
        }

        public void Hide() {
            this.gameObject.SetActive(false);
        }

        private void Show() {
            this.gameObject.SetActive(true);
        }
    }
}
