/*
 * Scene marker for a navigation point that copies the object's world position and rotation into a
 * NavigationElement.
 */
using WelveRa.DataModel.CaseElements;
using UnityEngine;


namespace ContentCreator {
    public class NavigationElementDummy : MonoBehaviour, INavigationElement {
        public Vector3 GetPosition() {
            return transform.position;
        }

        public Quaternion GetRotation() {
            return transform.rotation;
        }
        
        public NavigationElement ToNavigationElement() {
            return new NavigationElement(GetPosition(), GetRotation());
        }
    }
}
