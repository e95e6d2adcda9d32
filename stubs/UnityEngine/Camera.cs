// Stand-in for Unity's Camera: finds the main camera and maps screen points to rays and back, perspective or orthographic; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        // Cameras draw in order of depth: a higher one draws over a lower one.
        public float depth { get; set; }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        // The first live enabled camera tagged "MainCamera", else the first live enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineHost.LiveObjects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera == null || !camera.isActiveAndEnabled) continue;
                    if (go.tag == "MainCamera") return camera;
                    if (first == null) first = camera;
                }
                return first;
            }
        }

        // Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
        private Vector2 HalfExtents()
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        // Screen pixels (0,0 bottom left) to -1..1 across the view.
        private static Vector2 ToViewport(Vector3 position)
        {
            return new Vector2(position.x / Screen.width * 2f - 1f, position.y / Screen.height * 2f - 1f);
        }

        // A ray from the near plane through the screen point, along +Z of the camera's transform.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 v = ToViewport(position);
            Vector2 half = HalfExtents();
            Quaternion rotation = transform.rotation;
            Vector3 origin = transform.position;
            if (orthographic)
            {
                Vector3 local = new Vector3(v.x * half.x, v.y * half.y, nearClipPlane);
                return new Ray(origin + rotation * local, rotation * Vector3.forward);
            }
            Vector3 direction = new Vector3(v.x * half.x, v.y * half.y, 1f);
            return new Ray(origin + rotation * (direction * nearClipPlane), rotation * direction);
        }

        // Screen pixels of a world point, with z its distance in front of the camera along its forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents();
            float scale = orthographic ? 1f : local.z;
            float vx = scale != 0f ? local.x / (scale * half.x) : 0f;
            float vy = scale != 0f ? local.y / (scale * half.y) : 0f;
            return new Vector3((vx + 1f) * 0.5f * Screen.width, (vy + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
