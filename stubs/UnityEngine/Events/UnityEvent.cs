// Stand-in for UnityEngine.Events (plain engine stand-in): UnityEvent with 0 to 3 arguments,
// listeners added in code, which stand for the editor's persistent listeners (the host's wiring).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call) { listeners.Add(call); }
        /// <summary>As the engine does, takes off every registration of the listener.</summary>
        protected void Remove(Delegate call) { listeners.RemoveAll(d => d.Equals(call)); }

        /// <summary>Calls the listeners in the order they were added; one added or removed during the call counts from the next.</summary>
        protected void Raise(Action<Delegate> call)
        {
            foreach (Delegate d in listeners.ToArray()) call(d);
        }

        public int GetPersistentEventCount() { return listeners.Count; }
        public Object GetPersistentTarget(int index) { return listeners[index].Target as Object; }
        public string GetPersistentMethodName(int index) { return listeners[index].Method.Name; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Raise(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Raise(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { Raise(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2)); }
    }
}
