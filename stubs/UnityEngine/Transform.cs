// Stand-in for UnityEngine.Transform (Unity engine): hierarchy and TRS composed through parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        /// <summary>
        /// Multiplies local scales axis by axis up the parent chain and ignores any rotation
        /// between levels, a simpler result than Unity's lossyScale gives under rotated parents.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 localEulerAngles => _localRotation.eulerAngles;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current._children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == null)
            {
                p = null;
            }
            if (ReferenceEquals(p, _parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            bool wasInScene = gameObject.InScene;
            _parent?._children.RemoveAll(c => ReferenceEquals(c, this));
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = p == null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            if (wasActive != gameObject.activeInHierarchy || wasInScene != gameObject.InScene)
            {
                Engine.RefreshHierarchy(gameObject);
            }
        }

        public void SetAsFirstSibling()
        {
            // A root transform is left where it is here, whereas Unity also reorders root objects
            // within their scene.
            if (_parent != null)
            {
                _parent._children.RemoveAll(c => ReferenceEquals(c, this));
                _parent._children.Insert(0, this);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        /// <summary>
        /// Internal here, whereas Unity's InverseTransformPoint is public; it undoes the parents
        /// first, then this transform's translation, rotation and scale, and an axis with zero
        /// scale yields 0 through Divide.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (_parent != null)
            {
                point = _parent.InverseTransformPoint(point);
            }
            return Divide(Quaternion.Inverse(_localRotation) * (point - _localPosition), _localScale);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        internal virtual void CopyTo(Transform target)
        {
            target._localPosition = _localPosition;
            target._localRotation = _localRotation;
            target._localScale = _localScale;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }
}
