/*
 * Wraps one case manifest together with runtime state: whether it came from the cache or the
 * embedded set, its thumbnail, its list button and its asset container. The manifest is fixed at
 * construction and the data properties read through to it on every access. Sprite, asset
 * container, button and the cached flag are filled in later through setters. Cases sort by name
 * without regard to letter case.
 */
using System;
using WelveRa.DataModel.AssetContainers;
using WelveRa.UI.CaseView;
using UnityEngine;

namespace WelveRa.DataModel
{
    /// <summary>
    /// Runtime wrapper of one case: its manifest, thumbnail, source flags, bound button and
    /// downloaded assets. Data getters read through to the manifest.
    /// </summary>
    public class Case : ICase
    {
        /// <summary>
        /// Never replaced after construction; every data property dereferences it, so a null
        /// manifest makes them throw.
        /// </summary>
        private readonly CaseManifest _manifest;
        private Sprite _sprite;
        private ICaseAssetContainer _assetContainer;

        public Case(CaseManifest manifest, bool isCached, bool isEmbedded)
        {
            _manifest = manifest;
            IsCached = isCached;
            IsEmbedded = isEmbedded;
        }

        /// <summary>
        /// IsCached can change later through SetIsCached; IsEmbedded stays as given to the
        /// constructor.
        /// </summary>
        public bool IsCached { get; private set; }
        public bool IsEmbedded { get; private set; }
        public CaseButton Button { get; set; }

        public string Name => _manifest.Name;
        public string Description => _manifest.Description;
        public CaseCapabilities Capabilities => _manifest.Capabilities;
        /// <summary>
        /// Each capability flag reads through Capabilities on every access, so it reflects the
        /// manifest as it is now.
        /// </summary>
        public bool IsARCapable => Capabilities.IsARCapable;
        public bool Is360Capable => Capabilities.Is360Capable;
        public bool IsVRCapable => Capabilities.IsVRCapable;
        public bool IsGeopositionalCapable => Capabilities.IsGeopositionalCapable;
        public bool HasPublicAccess => _manifest.HasPublicAccess;
        public ILayer[] Layers => _manifest.Layers;
        public Range ZoomRange => _manifest.ZoomRange;
        public float Scale => _manifest.Scale;

        public IContext Context
        {
            get
            {
                // JSON without a context still yields an object; it counts as no context.
                if (_manifest.Context == null || string.IsNullOrEmpty(_manifest.Context.GetTransformID()))
                {
                    return null;
                }
                return _manifest.Context;
            }
        }

        public CaseManifest GetManifest()
        {
            return _manifest;
        }

        public Sprite GetSprite()
        {
            return _sprite;
        }

        public void SetSprite(Sprite sprite)
        {
            _sprite = sprite;
        }

        public ICaseAssetContainer GetAssetContainer()
        {
            return _assetContainer;
        }

        public void SetAssetContainer(ICaseAssetContainer assetContainer)
        {
            _assetContainer = assetContainer;
        }

        public void SetIsCached(bool isCached)
        {
            IsCached = isCached;
        }

        /// <summary>
        /// A null other sorts first, since any case compares greater than it. Names compare
        /// ordinally ignoring case, so "harbour" against "Harbour" gives 0.
        /// </summary>
        public int CompareTo(ICase other)
        {
            return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
