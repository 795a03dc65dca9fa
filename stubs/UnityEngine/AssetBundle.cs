// Stand-in for UnityEngine.AssetBundle (Unity engine): the bytes are a UTF-8 JSON object tree
// {"name":..,"position":{"x":..,"y":..,"z":..},"children":[..]} loaded as one prefab.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private GameObject _prefab;

        private AssetBundle(GameObject prefab)
        {
            _prefab = prefab;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            JObject root;
            try
            {
                root = JObject.Parse(Encoding.UTF8.GetString(binary));
            }
            catch (JsonException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }

            return new AssetBundle(BuildNode(root, null));
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest(_prefab);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                DestroyImmediate(_prefab, true);
            }

            DestroyImmediate(this, true);
        }

        private static GameObject BuildNode(JObject node, Transform parent)
        {
            var name = (string)node["name"] ?? "";
            var gameObject = parent == null ? Host.NewPrefab(name) : new GameObject(name);
            if (parent != null)
            {
                gameObject.transform.SetParent(parent, false);
            }

            var position = node["position"];
            if (position != null)
            {
                gameObject.transform.localPosition = new Vector3(
                    (float?)position["x"] ?? 0f, (float?)position["y"] ?? 0f, (float?)position["z"] ?? 0f);
            }

            if (node["children"] is JArray children)
            {
                foreach (var child in children)
                {
                    BuildNode((JObject)child, gameObject.transform);
                }
            }

            return gameObject;
        }
    }
}
