// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events), written for this port.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // The listener list lives only at run time: it is not serialized, so a clone starts with none.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners;

        private List<Delegate> Listeners => listeners ??= new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) Listeners.Add(call); }
        protected void RemoveCall(Delegate call) { Listeners.RemoveAll(d => d.Equals(call)); }
        protected Delegate[] Calls() => listeners == null ? Array.Empty<Delegate>() : listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }
}
