/*
 * Raises and lowers one child transform per layer with eased tweens of up to 25 units in local y.
 * SetLayers first stops all running tweens and drops the old animators. It then builds an animator
 * for each layer whose transform it finds by id, searching directly under this object and then
 * under its first child, and skips layers it cannot find. SetLayerActive looks up the layer's
 * animator and tweens it up or down; layers without an animator are ignored.
 */
using System.Collections.Generic;
using WelveRa.DataModel;
using UnityEngine;
using BelvoTo.Utilities.Animation;

namespace WelveRa.Interaction
{
    

    public class LayerHandler : MonoBehaviour, ILayerActivator
    {
        private sealed class LayerAnimator
        {
            private readonly FloatTweener _tweener;
            private readonly Transform _transform;
            /// <summary>
            /// The offset is always added to this captured rest position, so repeated toggles do
            /// not accumulate height.
            /// </summary>
            private readonly Vector3 _restPosition;
            private readonly Vector3 _heightVector = new Vector3(0, 25, 0);

            public LayerAnimator(Transform transform)
            {
                _transform = transform;
                _restPosition = transform.localPosition;
                _tweener = new FloatTweener();
                // An ease-in-out curve from 0 to 1 shapes the tween value before it scales the
                // height.
                _tweener.WithOptions().EvaluatedBy(AnimationCurve.EaseInOut(0, 0, 1, 1));
            }

            public void SetLayerActive(bool isActive)
            {
                if (isActive)
                {
                    // At f = 0.5 the layer sits 12.5 units above rest.
                    _tweener.Start(0, 1, f => _transform.localPosition = _restPosition + _heightVector * f);
                }
                else
                {
                    _tweener.Start(1, 0, f => _transform.localPosition = _restPosition + _heightVector * f);
                }
            }

            public void Stop()
            {
                _tweener.Stop();
            }
        }

        private readonly Dictionary<ILayer, LayerAnimator> _layerAnimators = new Dictionary<ILayer, LayerAnimator>();

        public void SetLayers(ILayer[] layers)
        {
            StopAndClear(_layerAnimators);

            for (var i = 0; i < layers.Length; i++)
            {
                var layer = layers[i];
                var transform = this.transform.Find(layer.GetTransformID());
                if (transform == null)
                {
                    // If the direct search fails, this line needs the object to have at least one
                    // child.
                    transform = this.transform.GetChild(0).Find(layer.GetTransformID());
                }

                if (transform == null)
                {
                    continue;
                }

                var layerAnimator = new LayerAnimator(transform);
                // Add throws if the same layer appears twice in the array.
                _layerAnimators.Add(layer, layerAnimator);
            }
        }

        private static void StopAndClear(Dictionary<ILayer, LayerAnimator> layerAnimators)
        {
            foreach (var kvp in layerAnimators)
            {
                // Tweens are stopped before the dictionary is cleared, so old animators stop
                // writing to their transforms.
                kvp.Value.Stop();
            }

            layerAnimators.Clear();
        }

        public void SetLayerActive(bool isActive, ILayer layer)
        {
            LayerAnimator layerAnimator;
            if (!_layerAnimators.TryGetValue(layer, out layerAnimator))
            {
                return;
            }

            layerAnimator.SetLayerActive(isActive);
        }
    }
}
