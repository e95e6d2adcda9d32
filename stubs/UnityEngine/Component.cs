// Stand-in for Unity's Component and Behaviour: a part attached to a GameObject, with lookups that go through it.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        protected Component() { }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        /// <summary>
        /// Only readable here, unlike Unity, where setting a component's tag also sets the tag of
        /// its GameObject.
        /// </summary>
        public string tag { get { return owner.tag; } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

        // Called on each copy made by Instantiate once the whole hierarchy is copied, before Awake.
        protected internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                EnabledChanged();
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && owner != null && owner.activeInHierarchy; } }

        internal virtual void EnabledChanged() { }
    }
}
