using System;
using UnityEngine;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// One 360° panorama location, as stored in EquirectangularElements.json. The image is attached
    /// after it has been loaded and is not part of the JSON.
    /// </summary>
    [Serializable]
    public class EquirectangularElement : IEquirectangularElement
    {
        public string FileName;
        public Vector3 Position;
        public Quaternion Rotation;

        [NonSerialized] private Texture2D _equirectangularImage;

        public EquirectangularElement()
        {
        }

        public EquirectangularElement(string fileName, Vector3 position, Quaternion rotation)
        {
            FileName = fileName;
            Position = position;
            Rotation = rotation;
        }

        public string GetFileName()
        {
            return FileName;
        }

        public Texture2D GetEquirectangularImage()
        {
            return _equirectangularImage;
        }

        public void SetEquirectangularImage(Texture2D image)
        {
            _equirectangularImage = image;
        }

        public Vector3 GetPosition()
        {
            return Position;
        }

        public Quaternion GetRotation()
        {
            return Rotation;
        }
    }
}
