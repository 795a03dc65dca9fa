using System;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// JSON root of InfoElements.json, since JsonUtility cannot read a top-level array.
    /// </summary>
    [Serializable]
    public class InfoElementContainer
    {
        public InfoElement[] InfoElements;

        public InfoElementContainer()
        {
        }

        public InfoElementContainer(InfoElement[] infoElements)
        {
            InfoElements = infoElements;
        }
    }
}
