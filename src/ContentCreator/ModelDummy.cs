/*
 * Holds the model's zoom limits and draws them as wire spheres in the editor.
 */
using UnityEngine;
using WelveRa.DataModel;

namespace ContentCreator {
    [ExecuteInEditMode]
    public class ModelDummy : CreatorComponent {
        public float MinZoom = 0f;
        public float MaxZoom = 0f;
        
        public Range GetZoomRange() {
           
            return new Range(MinZoom, MaxZoom);
        }

        public void OnDrawGizmos() {
            Gizmos.color = Color.green;
            // Both spheres are centred on the world origin rather than on this object, with
            // MinZoom and MaxZoom as their radii.
            Gizmos.DrawWireSphere(Vector3.zero, MinZoom);

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(Vector3.zero, MaxZoom);
        }
    }
}
