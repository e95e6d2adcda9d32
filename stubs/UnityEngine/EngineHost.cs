// Stand-in for the Unity player: EngineHost is the host's side of the stand-in, the calls a host program or a test
// makes in place of the Unity player (register scenes and resources, load a scene, run frames, pause, quit, reset).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Every error and exception logged (Debug.LogError, Debug.LogException, exceptions caught by the loop).
        public static readonly List<string> errors = new List<string>();

        // What Application.OpenURL and Application.Quit asked for.
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested;

        public static SystemLanguage systemLanguage = SystemLanguage.English;

        public static NetworkReachability internetReachability
        {
            get { return Application.internetReachability; }
            set { Application.internetReachability = value; }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> _timedDestroys = new List<KeyValuePair<Object, double>>();
        static string _pendingScene;
        static readonly List<AsyncOperation> _pendingLoads = new List<AsyncOperation>();

        static partial void EndFrameDevices();
        static partial void ResetDevices();

        // Every GameObject in the scene or kept by DontDestroyOnLoad: not prefab assets, not destroyed.
        internal static IEnumerable<GameObject> LiveObjects
        {
            get
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && !go.isAsset) yield return go;
            }
        }

        // Everything back to a fresh start: objects (DontDestroyOnLoad ones too) go without messages.
        public static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            behaviours.Clear();
            resources.Clear();
            _scenes.Clear();
            _destroyQueue.Clear();
            _timedDestroys.Clear();
            _pendingScene = null;
            _pendingLoads.Clear();
            Time.Reset();
            Random.InitState(Random.DefaultSeed);
            errors.Clear();
            openedUrls.Clear();
            quitRequested = false;
            systemLanguage = SystemLanguage.English;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.loadedLevelName = "";
            Application.targetFrameRate = -1;
            Screen.Set(1280, 720);
            Screen.sleepTimeout = -2;
            ResetDevices();
        }

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        // A prefab asset registered under path; what is parented under it is an asset too.
        public static GameObject Prefab(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.prefabRoot = true;
            RegisterResource(path, go);
            return go;
        }

        // Loads now: every object not kept by DontDestroyOnLoad is destroyed, then the scene is built.
        public static void LoadScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.isAsset && !go.keepOnLoad) DestroyNow(go);
            Compact();
            Application.loadedLevelName = name;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            // The scene's index is its place in the registration order, as in the player's build list.
            int index = new List<string>(_scenes.Keys).IndexOf(name);
            foreach (MonoBehaviour mb in Receivers()) Messages.Send(mb, "OnLevelWasLoaded", index);
        }

        // Application.LoadLevel and the async loads: the load happens at the end of the current frame.
        internal static AsyncOperation RequestLoad(string name)
        {
            if (!_scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
                return null;
            }
            _pendingScene = name;
            var op = new AsyncOperation();
            _pendingLoads.Add(op);
            return op;
        }

        public static void Frames(int n, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < n; i++) Frame(deltaTime);
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 30f)
        {
            for (double run = 0; run + 1e-6 < seconds; run += deltaTime) Frame(deltaTime);
        }

        // One frame of the player loop.
        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);

            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.destroyed || mb.started || !mb.onEnabled) continue;
                mb.started = true;
                Messages.Send(mb, "Start");
            }
            foreach (MonoBehaviour mb in all)
                if (!mb.destroyed && mb.started && mb.onEnabled) Messages.Send(mb, "Update");

            foreach (Coroutine c in AllCoroutines())
                if (!c.done && c.Ready(false)) c.Step();

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.onEnabled) Messages.Send(mb, "LateUpdate");

            foreach (Coroutine c in AllCoroutines())
                if (!c.done && c.Ready(true)) c.Step();

            for (int i = _timedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.timeExact < _timedDestroys[i].Value) continue;
                _destroyQueue.Add(_timedDestroys[i].Key);
                _timedDestroys.RemoveAt(i);
            }
            while (_destroyQueue.Count > 0)
            {
                Object[] batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
            Compact();

            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                AsyncOperation[] loads = _pendingLoads.ToArray();
                _pendingScene = null;
                _pendingLoads.Clear();
                LoadScene(scene);
                foreach (AsyncOperation op in loads) op.done = true;
            }

            EndFrameDevices();
        }

        // OnApplicationPause(paused) on every component of the active live objects.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Receivers()) Messages.Send(mb, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Receivers()) Messages.Send(mb, "OnApplicationQuit");
        }

        // The object and its components count as destroyed; their coroutines stop.
        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
            }
        }

        static List<MonoBehaviour> Receivers()
        {
            var list = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) list.Add(mb);
            return list;
        }

        static List<Coroutine> AllCoroutines()
        {
            var list = new List<Coroutine>();
            foreach (MonoBehaviour mb in behaviours) list.AddRange(mb.coroutines);
            return list;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) _timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeExact + t));
            else _destroyQueue.Add(obj);
        }

        // Destroys at once: OnDisable where enabled, then OnDestroy on each awoken component, children too.
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<GameObject> below = go.Subtree();
                if (!go.isAsset)
                {
                    foreach (GameObject g in below) g.DeactivateComponents();
                    foreach (GameObject g in below)
                        foreach (Component c in g.components.ToArray())
                            SendDestroy(c as MonoBehaviour);
                }
                go.transform.Unlink();
                foreach (GameObject g in below) MarkDestroyed(g);
            }
            else if (component != null)
            {
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null && !component.gameObject.isAsset)
                {
                    mb.Deactivate();
                    SendDestroy(mb);
                }
                if (mb != null) mb.StopAllCoroutines();
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void SendDestroy(MonoBehaviour mb)
        {
            if (mb != null && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
        }

        // Drops destroyed objects from the lists the loop walks.
        internal static void Compact()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
        }
    }
}
