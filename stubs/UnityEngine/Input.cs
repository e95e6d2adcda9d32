// Stand-in for Unity's Input, Touch, TouchPhase, KeyCode and the old iPhoneTouch: touches and keys that the host feeds through EngineHost, one frame at a time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public struct iPhoneTouch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }

        public static implicit operator iPhoneTouch(Touch touch)
        {
            return new iPhoneTouch { fingerId = touch.fingerId, position = touch.position, deltaPosition = touch.deltaPosition, phase = touch.phase };
        }
    }

    public static class Input
    {
        private static List<Touch> _touches = new List<Touch>();      // what this frame shows
        private static List<Touch> _nextTouches = new List<Touch>();  // shown from the frame after this one
        private static Dictionary<int, Vector2> _lastPositions = new Dictionary<int, Vector2>();
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _nextReleases = new HashSet<KeyCode>();

        public static int touchCount { get { return _touches.Count; } }

        public static Touch[] touches { get { return _touches.ToArray(); } }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        // A touch of a finger for the coming frame; it replaces what that finger showed. Moved gets its delta from the last position.
        internal static void AddTouch(Vector2 position, TouchPhase phase, int fingerId)
        {
            Vector2 last;
            Vector2 delta = phase == TouchPhase.Moved && _lastPositions.TryGetValue(fingerId, out last) ? position - last : Vector2.zero;
            _lastPositions[fingerId] = position;
            _touches.RemoveAll(t => t.fingerId == fingerId);
            _touches.Add(new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase });
        }

        internal static void AddTouchNextFrame(Vector2 position, TouchPhase phase, int fingerId)
        {
            _nextTouches.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        // Down and held for the coming frame, up the frame after.
        internal static void PressKey(KeyCode key)
        {
            _down.Add(key);
            _held.Add(key);
            _nextReleases.Add(key);
        }

        // End of a frame: ended touches go, the others stand still, key presses end; then what was queued for the next frame comes in.
        internal static void EndFrame()
        {
            _touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < _touches.Count; i++)
            {
                Touch t = _touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                _touches[i] = t;
            }
            _down.Clear();
            _up.Clear();

            List<Touch> queued = _nextTouches;
            _nextTouches = new List<Touch>();
            foreach (Touch t in queued) AddTouch(t.position, t.phase, t.fingerId);
            foreach (KeyCode key in _nextReleases)
            {
                _held.Remove(key);
                _up.Add(key);
            }
            _nextReleases.Clear();
        }

        internal static void Clear()
        {
            _touches.Clear();
            _nextTouches.Clear();
            _lastPositions.Clear();
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _nextReleases.Clear();
        }
    }
}
