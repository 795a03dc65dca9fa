/*
 * Stretches the object every frame, including in the editor, to match the marker's aspect ratio.
 */
using UnityEngine;


namespace ContentCreator {
    [ExecuteInEditMode]
    public class MarkerScaler : MonoBehaviour {

        [Range(0.1f, 500)]
        public float Scale = 1;
        public Vector2 MarkerAspectRatio = new Vector2(21, 29.7f);

        private void Update() {
            var newX = Scale;
            // With the default 21 x 29.7 and Scale 2, x becomes 2 and z becomes about 2.83.
            var newY = (MarkerAspectRatio.y / MarkerAspectRatio.x) * Scale;
            transform.localScale = new Vector3(newX,1,newY);
        }
    }
}
