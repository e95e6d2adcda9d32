// Stand-in for Unity's Collider, BoxCollider and SphereCollider: shapes placed by their transform that Physics.Raycast tests against.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        // Distance along the unit direction to where the ray enters the shape, and the world normal there.
        // A ray that starts inside the shape does not hit it.
        internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // The box is turned by the transform's rotation and scaled by its lossyScale.
        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 scale = transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f || scale.z == 0f) return false;
            Quaternion rotation = transform.rotation;
            Quaternion inverse = Quaternion.Inverse(rotation);
            // Into the box's own space, where it spans center - size/2 .. center + size/2.
            Vector3 o = Divide(inverse * (origin - transform.position), scale) - center;
            Vector3 d = Divide(inverse * direction, scale);

            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                float half = Mathf.Abs(size[axis]) * 0.5f;
                if (Mathf.Abs(d[axis]) < 1e-12f)
                {
                    if (o[axis] < -half || o[axis] > half) return false;
                    continue;
                }
                float t1 = (-half - o[axis]) / d[axis];
                float t2 = (half - o[axis]) / d[axis];
                if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
                if (t1 > enter) { enter = t1; enterAxis = axis; }
                if (t2 < exit) exit = t2;
            }
            if (enterAxis < 0 || enter > exit || enter < 0f) return false;

            float side = d[enterAxis] > 0f ? -1f : 1f;
            Vector3 local = enterAxis == 0 ? new Vector3(side, 0f, 0f) : enterAxis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
            normal = (rotation * Divide(local, scale)).normalized;
            distance = enter;
            return true;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        // The radius is scaled by the largest axis of the transform's lossyScale.
        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 scale = transform.lossyScale;
            Vector3 worldCenter = transform.position + transform.rotation * Vector3.Scale(center, scale);
            float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Vector3 toCenter = worldCenter - origin;
            if (toCenter.sqrMagnitude < r * r) return false;
            float along = Vector3.Dot(toCenter, direction);
            float offSq = toCenter.sqrMagnitude - along * along;
            if (along < 0f || offSq > r * r) return false;
            distance = along - Mathf.Sqrt(r * r - offSq);
            normal = (origin + direction * distance - worldCenter).normalized;
            return true;
        }
    }
}
