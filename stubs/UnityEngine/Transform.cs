// Stand-in for Unity's Transform: local pose, parent and children, world pose computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // The scales are multiplied component by component, so with a rotated parent of
            // non-uniform scale this can differ from Unity, which takes lossyScale from the full
            // world matrix.
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// root is internal in this stub, unlike Unity's public Transform.root.
        /// </summary>
        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            for (Transform t = p; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Can't parent '" + name + "' under itself or one of its children.");
                    return;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            GameObject.ChangeHierarchy(gameObject, () =>
            {
                Unlink();
                if (p != null) Link(p);
                if (!worldPositionStays) return;
                position = pos;
                rotation = rot;
                _localScale = p == null ? scale : Divide(scale, p.lossyScale);
            });
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        internal void Link(Transform p)
        {
            _parent = p;
            p.children.Add(this);
        }

        internal void Unlink()
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = null;
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        // A direct child by name, or a path of names separated by '/'; inactive children too.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.name == part) { next = child; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        // The direct children.
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // Turns about a local axis, in degrees.
        public void Rotate(Vector3 axis, float angle) { _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis); }

        public void Rotate(Vector3 eulers) { _localRotation = _localRotation * Quaternion.Euler(eulers); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public Vector3 TransformPoint(Vector3 point) { return localToWorldMatrix.MultiplyPoint3x4(point); }

        public Vector3 InverseTransformPoint(Vector3 point) { return worldToLocalMatrix.MultiplyPoint3x4(point); }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
    }
}
