using System;
using WelveRa.DataModel;

namespace BelvoTo.Creator
{
    /// <summary>
    /// Exported form of a case's context; the transform ID is the name of its GameObject.
    /// </summary>
    [Serializable]
    public class Context : IContext
    {
        public string TransformID;

        public Context()
        {
        }

        public Context(string transformId)
        {
            TransformID = transformId;
        }

        public string GetTransformID()
        {
            return TransformID;
        }
    }
}
