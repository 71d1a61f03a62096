// Stand-in for Unity's UnityEngine.Events: UnityEvent / UnityEvent<T> with runtime listeners and the
// persistent calls an inspector sets (a public method on a target, by name, with an optional fixed argument).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument; // null: no fixed argument (the event's own argument, if any, is passed)
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            (persistentCalls ?? (persistentCalls = new List<PersistentCall>())).Add(new PersistentCall { target = target, method = methodName, argument = argument });
        }

        public int GetPersistentEventCount() { return persistentCalls == null ? 0 : persistentCalls.Count; }

        // Persistent calls run first, then runtime listeners, as in Unity; a destroyed target is skipped.
        protected void InvokePersistent(object[] args)
        {
            if (persistentCalls == null) return;
            foreach (PersistentCall c in persistentCalls.ToList())
            {
                if (c.target == null || string.IsNullOrEmpty(c.method)) continue;
                MethodInfo[] candidates = c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == c.method).ToArray();
                MethodInfo found = null;
                object[] callArgs = null;
                if (c.argument != null)
                {
                    found = candidates.FirstOrDefault(m => m.GetParameters().Length == 1);
                    if (found != null) callArgs = new[] { Convert(c.argument, found.GetParameters()[0].ParameterType) };
                }
                else
                {
                    found = candidates.FirstOrDefault(m => m.GetParameters().Length == args.Length
                        && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
                    callArgs = args;
                    if (found == null) { found = candidates.FirstOrDefault(m => m.GetParameters().Length == 0); callArgs = new object[0]; }
                }
                if (found == null) { Debug.LogError("Invalid method " + c.method + " on " + c.target.name); continue; }
                found.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
            }
        }

        /// <summary>
        /// Parses any enum or convertible parameter type from the string, with the invariant
        /// culture; Unity's persistent calls only carry an Object, int, float, string or bool
        /// argument.
        /// </summary>
        static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners;

        public void AddListener(UnityAction call) { (listeners ?? (listeners = new List<UnityAction>())).Add(call); }
        public void RemoveListener(UnityAction call) { if (listeners != null) listeners.Remove(call); }
        public void RemoveAllListeners() { if (listeners != null) listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            if (listeners != null) foreach (UnityAction a in listeners.ToList()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call) { (listeners ?? (listeners = new List<UnityAction<T0>>())).Add(call); }
        public void RemoveListener(UnityAction<T0> call) { if (listeners != null) listeners.Remove(call); }
        public void RemoveAllListeners() { if (listeners != null) listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            if (listeners != null) foreach (UnityAction<T0> a in listeners.ToList()) a(arg0);
        }
    }
}
