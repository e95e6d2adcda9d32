// Stand-in for Unity's Application, Screen, SleepTimeout, GL and their enums: app state that the host sets and the requests the game makes of the player.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps player state that EngineHost sets and records the game's scene loads, URLs and quit
    /// requests.
    /// </summary>
    public static class Application
    {
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string loadedLevelName { get; internal set; } = "";

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage { get { return EngineHost.systemLanguage; } }

        // The scene loads at the end of the current frame.
        public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }

        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLoad(name); }

        public static void OpenURL(string url)
        {
            EngineHost.openedUrls.Add(url);
            Console.WriteLine("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.quitRequested = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static int sleepTimeout { get; set; } = -2; // the system's setting

        internal static void Set(int w, int h)
        {
            width = w;
            height = h;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class GL
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which clears the active render target.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Russian,
        Italian,
        Spanish,
        Korean,
        Japanese,
        Portuguese,
        Unknown
    }
}
