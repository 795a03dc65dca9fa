/*
 * Base for creator components that can remove themselves immediately.
 */
using UnityEngine;

namespace ContentCreator {
    public class CreatorComponent : MonoBehaviour, ICreatorComponent {
        public void DestroySelf() {
            DestroyImmediate(this, true);
        }
    }
}
