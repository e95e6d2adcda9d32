// Stand-in for Unity's Physics, RaycastHit and LayerMask: ray casts over the live colliders (boxes and spheres) with layer masks, and the layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance) hitInfo = hit;
                found = true;
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask).ToArray();
        }

        // Every hit on an enabled collider of an active object whose layer is in the mask, in no particular order.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (GameObject go in EngineHost.LiveObjects)
            {
                if (go.transform.parent != null) continue; // each hierarchy once, from its root
                foreach (Collider collider in go.GetComponentsInChildren<Collider>(true))
                {
                    if (!collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                    if (((1 << collider.gameObject.layer) & layerMask) == 0) continue;
                    float distance;
                    Vector3 normal;
                    if (!collider.Intersect(origin, dir, out distance, out normal) || distance > maxDistance) continue;
                    hits.Add(new RaycastHit(origin + dir * distance, normal, distance, collider));
                }
            }
            return hits;
        }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.collider = collider;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; private set; }
        /// <summary>
        /// This stub always gives the collider's own Transform, unlike Unity, which gives the
        /// Transform of the Rigidbody the hit collider belongs to when there is one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        private static readonly string[] Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        private const int FirstUserLayer = 8;
        private static string[] _names = NewNames();

        private static string[] NewNames()
        {
            var names = new string[32];
            Array.Copy(Builtin, names, Builtin.Length);
            return names;
        }

        // A name not known yet gets the next free user layer (8 and up); -1 when all are taken.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int index = Array.IndexOf(_names, layerName);
            if (index >= 0) return index;
            // A name not found is registered here on first use, so a misspelled name gets a layer
            // of its own; Unity instead returns -1 for any layer name not set up in the project.
            for (int layer = FirstUserLayer; layer < _names.Length; layer++)
            {
                if (_names[layer] == null)
                {
                    _names[layer] = layerName;
                    return layer;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < _names.Length && _names[layer] != null ? _names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                // Because NameToLayer registers new names, GetMask in this stub adds a bit for
                // every non-empty name, where Unity leaves names it doesn't know out of the mask.
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        internal static void ResetLayers()
        {
            _names = NewNames();
        }
    }
}
