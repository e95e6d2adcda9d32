// Stand-in for Unity's host, devices part: the host's calls that feed Input, name the PlayerPrefs file, list the Android packages and size the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static string _prefsFile;

        // The file PlayerPrefs.Save writes; null keeps them in memory only. Naming a file that exists loads it.
        public static string prefsFile
        {
            get { return _prefsFile; }
            set
            {
                _prefsFile = value;
                PlayerPrefs.Load(value);
            }
        }

        // Package names that the Android device reports as installed.
        public static List<string> installedPackages { get; set; } = new List<string>();

        // A touch that Input shows in the coming frame.
        public static void Touch(Vector2 screenPosition, TouchPhase phase, int fingerId = 0)
        {
            Input.AddTouch(screenPosition, phase, fingerId);
        }

        // Began in the coming frame, Ended in the one after.
        public static void Tap(Vector2 screenPosition)
        {
            Input.AddTouch(screenPosition, TouchPhase.Began, 0);
            Input.AddTouchNextFrame(screenPosition, TouchPhase.Ended, 0);
        }

        // The Android back key: GetKeyDown(KeyCode.Escape) in the coming frame.
        public static void PressBack()
        {
            Input.PressKey(KeyCode.Escape);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.Set(width, height);
        }

        static partial void EndFrameDevices()
        {
            foreach (GameObject go in LiveObjects)
            {
                Animation animation = go.GetComponent<Animation>();
                if (animation != null && animation.enabled && go.activeInHierarchy) animation.SendEvents();
            }
            Input.EndFrame();
        }

        static partial void ResetDevices()
        {
            PlayerPrefs.Clear();
            _prefsFile = null;
            Input.Clear();
            installedPackages = new List<string>();
            LayerMask.ResetLayers();
            Shader.ResetFound();
        }
    }
}
