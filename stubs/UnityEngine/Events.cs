// A stand-in for UnityEngine.Events: events with persistent calls (as the inspector wires them) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public Object objectArgument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        // The inspector's call: target, method and a fixed argument, or the event's own argument when none is given.
        internal void AddPersistent(Object target, string methodName, object argument, bool hasArgument) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = hasArgument });


        protected void InvokePersistent(object dynamicArg)
        {
            foreach (PersistentCall call in persistentCalls.ToList())
                if (call.target) Messages.Call(call.target, call.methodName, call.hasArgument ? call.objectArgument ?? call.argument : dynamicArg);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in listeners.ToList()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        /// <summary>
        /// This stub's UnityEvent&lt;T0&gt; lacks RemoveAllListeners, which Unity declares on
        /// UnityEventBase and so offers on every UnityEvent.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in listeners.ToList()) a(arg0);
        }
    }
}
