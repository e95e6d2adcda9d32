// Stand-in for Unity's MonoBehaviour, its coroutines and yield instructions, and the engine messages found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Runs the body at once until its first yield.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
            if (owner == null || owner.isAsset || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        // The object became active in hierarchy (or this was added to an active one): Awake once, then OnEnable.
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
                if (destroyed || !owner.activeInHierarchy) return;
            }
            if (enabled && !onEnabled)
            {
                onEnabled = true;
                Messages.Send(this, "OnEnable");
            }
        }

        // The object became inactive or is being destroyed: OnDisable, and its coroutines stop.
        internal void Deactivate()
        {
            if (onEnabled)
            {
                onEnabled = false;
                Messages.Send(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal override void EnabledChanged()
        {
            if (enabled)
            {
                if (awoken && !onEnabled && !destroyed && owner.activeInHierarchy && !owner.isAsset)
                {
                    onEnabled = true;
                    Messages.Send(this, "OnEnable");
                }
            }
            else if (onEnabled)
            {
                onEnabled = false;
                Messages.Send(this, "OnDisable");
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal int doneFrame = int.MaxValue;

        public bool isDone { get { return done || Time.frameCount >= doneFrame; } }
    }

    // A running coroutine; it belongs to the MonoBehaviour that started it.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator _routine;
        internal bool done;
        internal object wait;
        int _yieldFrame;
        double _resumeAt;
        Coroutine _waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        // Whether what it yielded lets it go on now; what it yielded this frame waits for the next one
        // (WaitForEndOfFrame excepted, which goes on at this frame's end).
        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || _yieldFrame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.timeExact >= _resumeAt;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            return true;
        }

        internal void Step()
        {
            if (done) return;
            bool more;
            try { more = _routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
                return;
            }
            if (done) return; // stopped from inside its own body
            if (!more)
            {
                Stop();
                Coroutine waiter = _waiter;
                if (waiter != null && !waiter.done && waiter.wait == this) waiter.Step();
                return;
            }
            wait = _routine.Current;
            _yieldFrame = Time.frameCount;
            if (wait is WaitForSeconds) _resumeAt = Time.timeExact + ((WaitForSeconds)wait).seconds;
            else if (wait is Coroutine && !((Coroutine)wait).done) ((Coroutine)wait)._waiter = this;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    // The engine messages and SendMessage targets: a method found by name, private or public, on the
    // most derived class first; the first found is the one called. Lookups are cached per type.
    static class Messages
    {
        static readonly Type[] NoArgs = Type.EmptyTypes;
        static readonly Type[] BoolArg = { typeof(bool) };
        static readonly Dictionary<(Type, string, bool), MethodInfo> _cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool boolArg)
        {
            MethodInfo m;
            var key = (type, name, boolArg);
            if (_cache.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, boolArg ? BoolArg : NoArgs, null);
            _cache[key] = m;
            return m;
        }

        // Calls a parameterless message if the component has it; true if it had one. A Start that
        // returns IEnumerator runs as a coroutine.
        internal static bool Send(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, false);
            if (m == null) return false;
            IEnumerator routine = Invoke(target, m, null) as IEnumerator;
            if (routine != null && name == "Start") target.StartCoroutine(routine);
            return true;
        }

        internal static void Send(MonoBehaviour target, string name, bool value)
        {
            MethodInfo m = Find(target.GetType(), name, true);
            if (m != null) Invoke(target, m, new object[] { value });
        }

        // Calls a one-parameter message that takes the value if the component has it; true if it had one.
        internal static bool Send(MonoBehaviour target, string name, object value)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                    {
                        Invoke(target, m, new[] { value });
                        return true;
                    }
            return false;
        }

        // An exception is logged and the caller goes on, as the player does.
        static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }
}
