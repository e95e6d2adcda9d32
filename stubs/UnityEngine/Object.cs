// Stand-in for Unity's Object: identity, name, destroyed objects equal to null, Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _id = ++_nextId;
        string _name = "";
        internal bool destroyed;

        public Object() { }

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        /// <summary>
        /// Equality here is by reference only, so a destroyed object is not Equals(null) in this
        /// stub, even though == treats it as null; Unity's Equals compares the way == does, so
        /// there a destroyed object does equal null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, true, position, rotation);
        }

        // Removed at the end of the frame; until then it still compares != null.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { TransformError(obj); return; }
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { TransformError(obj); return; }
            EngineHost.DestroyNow(obj);
            EngineHost.Compact();
        }

        static void TransformError(Object obj)
        {
            Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
        }

        // Keeps the object's root across scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
            if (IsNull(go)) return;
            // A target below the root marks its whole root hierarchy to be kept in this stub,
            // unlike Unity, which logs a warning and keeps nothing unless the object is a root
            // GameObject or a component on one.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        // The first match on an active live object (not assets, not destroyed).
        public static Object FindObjectOfType(Type type)
        {
            Object[] found = Find(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }

        static Object[] Find(Type type, bool first)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
                if (first && found.Count > 0) break;
            }
            return found.ToArray();
        }

        // A shallow copy with its own identity (for Instantiate of objects that are not GameObjects or components).
        internal Object CloneRaw()
        {
            Object copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            copy.destroyed = false;
            return copy;
        }
    }

    // Instantiate's copier: copies a whole hierarchy, then points references inside it at the copies.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) && original is Component) source = ((Component)original).gameObject;
            if (ReferenceEquals(source, null)) return ClonePlain(original);

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            Transform from = source.transform, to = root.transform;
            to.localPosition = setPose ? position : from.position;
            to.localRotation = setPose ? rotation : from.rotation;
            to.localScale = from.localScale;

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                Behaviour b = pair.Key as Behaviour;
                if (b != null) ((Behaviour)pair.Value).enabledField = b.enabledField;
                foreach (FieldInfo f in Fields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map, 0));
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                try { pair.Value.OnCloned(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (GameObject go in root.Subtree())
                if (!go.destroyed && go.activeInHierarchy) go.ActivateComponents();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfField = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null) t.Link(parent);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(k);
                map[c] = k;
                pairs.Add(new KeyValuePair<Component, Component>(c, k));
            }
            foreach (Transform child in source.transform.children)
                if (!child.destroyed) CopyTree(child.gameObject, t, map, pairs);
            return copy;
        }

        static Object ClonePlain(Object original)
        {
            Object copy = original.CloneRaw();
            foreach (FieldInfo f in Fields(copy.GetType()))
                f.SetValue(copy, Copy(f.GetValue(copy), new Dictionary<Object, Object>(), 0));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // The fields a copy takes: every instance field of engine types, the serialized ones of the game's.
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (_fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || Serialized(f)) list.Add(f);
            }
            result = list.ToArray();
            _fields[type] = result;
            return result;
        }

        static bool Serialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
                && SerializableType(f.FieldType, true);
        }

        static bool SerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && SerializableType(t.GetGenericArguments()[0], false);
            return t.IsValueType || PlainSerializable(t);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // A [Serializable] class or struct of the game's own (not the framework's, not the engine's).
        static bool PlainSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
                && t.Assembly != typeof(Object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(Copy(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                var source = (IList)value;
                var copy = (IList)Activator.CreateInstance(t, source.Count);
                foreach (object item in source) copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            if (PlainSerializable(t))
            {
                object copy = t.IsValueType ? value
                    : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in Fields(t))
                    f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
