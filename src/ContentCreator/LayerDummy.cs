/*
 * Scene marker for a layer, pairing an inspector-set title with the GameObject's name.
 */
using UnityEngine;
using BelvoTo.Creator;
using WelveRa.DataModel;


namespace ContentCreator {
    public class LayerDummy : CreatorComponent, ILayer, ITransformID {
        [SerializeField] private string _title;

        public string GetTitle() {
            return _title;
        }

        public string GetTransformID() {
            // The GameObject name is the ID, so renaming the object in the scene changes the ID
            // that ToLayer writes.
            return gameObject.name;
        }

        public Layer ToLayer() {
            return new Layer(GetTitle(), GetTransformID());
        }
    }
}
