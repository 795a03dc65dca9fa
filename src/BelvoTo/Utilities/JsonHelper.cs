using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Reads JSON whose top level is an array, which JsonUtility cannot do, by wrapping it in an
    /// object first.
    /// </summary>
    public static class JsonHelper
    {
        public static List<T> FromJson<T>(string json)
        {
            var wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
            return wrapper == null || wrapper.Items == null ? new List<T>() : new List<T>(wrapper.Items);
        }

        [Serializable]
        private class Wrapper<TItem>
        {
            public TItem[] Items;
        }
    }
}
