// Stand-in for Unity's GameObject: components, active state, tag, layer and messages sent by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform _transform;
        internal bool activeSelfField = true;
        internal bool prefabRoot;  // a prefab asset made by EngineHost.Prefab
        internal bool keepOnLoad;  // DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            EngineHost.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is accepted here, unlike Unity, which gives an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws for a tag that is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get { return activeSelfField && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        // Prefab assets and everything parented under them: no messages, no part in the loop, physics or Find.
        internal bool isAsset { get { return _transform.root.gameObject.prefabRoot; } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            ChangeHierarchy(this, () => activeSelfField = value);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Self first, then the children depth first; active objects only.
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            foreach (GameObject go in Subtree())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (!c.destroyed && c is T) found.Add((T)(object)c);
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // [RequireComponent] types come first; Awake and OnEnable run at once on an active live object.
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (need.type != null && GetComponent(need.type) == null) AddComponent(need.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !isAsset && activeInHierarchy) mb.Activate();
            return c;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, SendMessageOptions.RequireReceiver); }

        // Calls the parameterless method of that name on every component that has one, private too.
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            if (!isAsset && activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && Messages.Send(mb, methodName)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method of that name that takes the value on every component that has one, private too.
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (!isAsset && activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && Messages.Send(mb, methodName, value)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // The first active live object with that name.
        public static GameObject Find(string name)
        {
            // The whole name is compared as it stands, unlike Unity, which reads a name containing
            // '/' as a path down the hierarchy.
            foreach (GameObject go in EngineHost.LiveObjects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EngineHost.behaviours.Add(mb);
        }

        // This object and all below it, parents before children.
        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject>();
            AddSubtree(list);
            return list;
        }

        void AddSubtree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in _transform.children) child.gameObject.AddSubtree(list);
        }

        internal void ActivateComponents()
        {
            if (isAsset) return;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && activeInHierarchy) mb.Activate();
            }
        }

        internal void DeactivateComponents()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.Deactivate();
            }
        }

        // Runs a change of active state or parent, then sends OnEnable/Awake or OnDisable to the
        // objects below top whose activeInHierarchy it changed.
        internal static void ChangeHierarchy(GameObject top, Action change)
        {
            List<GameObject> below = top.Subtree();
            var was = new bool[below.Count];
            for (int i = 0; i < below.Count; i++) was[i] = below[i].activeInHierarchy;
            change();
            for (int i = 0; i < below.Count; i++)
            {
                GameObject go = below[i];
                if (go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (was[i] && !now) go.DeactivateComponents();
                else if (!was[i] && now) go.ActivateComponents();
            }
        }
    }
}
