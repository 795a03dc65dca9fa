/*
 * Pairs a category manifest, fixed at construction, with a thumbnail set later, and orders
 * categories by name without regard to letter case.
 */
using System;
using UnityEngine;

namespace WelveRa.DataModel
{
    /// <summary>
    /// Runtime wrapper of one category: its manifest (always the same instance) and thumbnail.
    /// </summary>
    public class Category : ICategory
    {
        /// <summary>
        /// Name and GetManifest read this field, so a null manifest makes Name throw.
        /// </summary>
        private readonly CategoryManifest _manifest;
        private Sprite _sprite;

        public Category(CategoryManifest manifest)
        {
            _manifest = manifest;
        }

        public string Name => _manifest.Name;

        public Sprite GetSprite()
        {
            return _sprite;
        }

        public void SetSprite(Sprite sprite)
        {
            _sprite = sprite;
        }

        public CategoryManifest GetManifest()
        {
            return _manifest;
        }

        /// <summary>
        /// A null other sorts first. Names compare ordinally ignoring case, so equal names in
        /// different case give 0.
        /// </summary>
        public int CompareTo(ICategory other)
        {
            return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
