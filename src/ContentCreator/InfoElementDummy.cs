/*
 * Lets a designer place an info panel in the scene and turns it into an InfoElement.
 */
using WelveRa.DataModel.CaseElements;
using UnityEngine;


namespace ContentCreator {
    public class InfoElementDummy : MonoBehaviour, IInfoElement {
        public string Header;
        public string RichTextBody;

        public Vector3 GetPosition() {
            return transform.position;
        }

        public Quaternion GetRotation() {
            return transform.rotation;
        }

        public string GetBody() {
            return RichTextBody;
        }

        public string GetHeader() {
            return Header;
        }

        public InfoElement ToInfoElement() {
            // Position and rotation come from the transform in world space, not local space, so
            // moving a parent object moves the element.
            return new InfoElement(GetHeader(), GetBody(), GetPosition(), GetRotation());
        }
    }
}
