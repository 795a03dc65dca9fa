using System;
using WelveRa.DataModel;

namespace BelvoTo.Creator
{
    /// <summary>
    /// Exported form of a case layer; the transform ID is the name of its GameObject.
    /// </summary>
    [Serializable]
    public class Layer : ILayer
    {
        public string Title;
        public string TransformID;

        public Layer()
        {
        }

        public Layer(string title, string transformId)
        {
            Title = title;
            TransformID = transformId;
        }

        public string GetTitle()
        {
            return Title;
        }

        public string GetTransformID()
        {
            return TransformID;
        }
    }
}
