// Stand-in for UnityEngine.GameObject (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isPrefab;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        internal bool InScene => !_destroyed && !transform.root.gameObject._isPrefab;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshHierarchy(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.name == name && go.InScene && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { required.m_Type0, required.m_Type1 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            if (type == typeof(Transform))
            {
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform t2)
            {
                ReplaceTransform(t2);
                return t2;
            }
            Attach(component);
            if (component is MonoBehaviour m)
            {
                Engine.Activate(m);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour m)
            {
                Engine.Behaviours.Add(m);
            }
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = transform;
            replacement._gameObject = this;
            old.CopyTo(replacement);
            replacement._parent = old._parent;
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.FindIndex(c => ReferenceEquals(c, old))] = replacement;
            }
            foreach (Transform child in old._children)
            {
                child._parent = replacement;
                replacement._children.Add(child);
            }
            _components[0] = replacement;
            old._destroyed = true;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            foreach (Transform child in transform._children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            foreach (Transform child in transform._children)
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }
    }
}
