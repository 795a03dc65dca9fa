using System;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// JSON root of EquirectangularElements.json, since JsonUtility cannot read a top-level array.
    /// </summary>
    [Serializable]
    public class EquirectangularElementContainer
    {
        public EquirectangularElement[] EquirectangularElements;

        public EquirectangularElementContainer()
        {
        }

        public EquirectangularElementContainer(EquirectangularElement[] equirectangularElements)
        {
            EquirectangularElements = equirectangularElements;
        }
    }
}
