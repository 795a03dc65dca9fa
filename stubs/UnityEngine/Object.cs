// Stand-in for UnityEngine.Object (Unity engine): fake null, Destroy, Instantiate (hierarchy clone with reference remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        internal bool _destroyPending;
        private string _name;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        /// <summary>
        /// A null reference or a destroyed object counts as null in this stub. Unity also treats an
        /// object made with new and never created by the engine as null; this stub does not.
        /// </summary>
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => _destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyLater(obj);
            }
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, while Unity refuses to destroy assets
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj, true);
            }
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in FindInScene<T>())
            {
                return found;
            }
            return null;
        }

        /// <summary>Active scene objects (GameObjects and their components) of type T, in creation order; for the other stand-ins.</summary>
        internal static IEnumerable<T> FindInScene<T>() where T : class
        {
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (!go.InScene || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    yield return g;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (c is T t && !c._destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Clone(original, parent, false, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, false, true, position, rotation);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);

        private static Object Clone(Object original, Transform parent, bool worldSpace, bool usePose, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A shallow copy of every field in this stub, whereas Unity copies only serialized
                // data into the new instance.
                Object copy = (Object)original.MemberwiseClone();
                copy._destroyPending = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(RefComparer.Instance);
            GameObject root = CopyHierarchy(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }

            Transform t = root.transform;
            if (usePose)
            {
                t.SetParent(parent, false);
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null || worldSpace)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
                t.SetParent(parent, true);
            }
            else
            {
                t.SetParent(parent, false);
            }

            foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Engine.Activate(m);
            }
            return original is Component ? map[original] : root;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            if (source.transform.GetType() != typeof(Transform))
            {
                go.ReplaceTransform((Transform)Activator.CreateInstance(source.transform.GetType(), true));
            }
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            source.transform.CopyTo(go.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components.ToArray())
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy)._enabled = b._enabled;
                }
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children.ToArray())
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour)
                 && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (depth >= 10)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : FormatterServices.GetUninitializedObject(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        internal sealed class RefComparer : IEqualityComparer<Object>
        {
            public static readonly RefComparer Instance = new RefComparer();

            public bool Equals(Object x, Object y) => ReferenceEquals(x, y);

            public int GetHashCode(Object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
