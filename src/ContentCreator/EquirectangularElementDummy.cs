/*
 * Places a 360-degree image in the scene and converts it into an EquirectangularElement using the
 * object's world position and rotation.
 */
using WelveRa.DataModel.CaseElements;
using UnityEngine;


namespace ContentCreator {
    public class EquirectangularElementDummy : MonoBehaviour, IEquirectangularElement {
        public Texture2D EquirectangularImage;

        public Vector3 GetPosition() {
            return transform.position;
        }

        public Quaternion GetRotation() {
            return transform.rotation;
        }

        public string GetFileName() {
            // The file name is the texture asset name plus ".jpg", so this needs an assigned
            // texture; a texture named "lobby" gives "lobby.jpg".
            return EquirectangularImage.name + ".jpg";
        }

        public Texture2D GetEquirectangularImage() {
            return EquirectangularImage;
        }

        public EquirectangularElement ToEquirectangularElement() {
            EquirectangularElement equirectangularElement = new EquirectangularElement(GetFileName(), GetPosition(), GetRotation());
            // The constructor takes only the name and pose, so the texture is attached afterwards.
            equirectangularElement.SetEquirectangularImage(GetEquirectangularImage());

            return equirectangularElement;
        }
    }
}
