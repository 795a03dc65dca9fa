// Stand-in for UnityEngine.PlayerPrefs (Unity engine), kept as JSON in <persistentDataPath>/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json");

        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";

        /// <summary>
        /// Writes the file on every call in this stub, whereas Unity defers writing until Save or
        /// quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Host.PersistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values));
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        internal static void Clear() => _values = null;
    }
}
