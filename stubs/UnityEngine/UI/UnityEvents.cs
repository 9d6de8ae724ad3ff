// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction with runtime listeners that are really called.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Runtime listeners only (no persistent, inspector-made calls). The list is not serialized,
    /// so an instantiated copy starts without the original's runtime listeners, as in Unity.
    /// Invoke calls a snapshot, so listeners added or removed during Invoke take effect next time.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners;

        private List<Delegate> Listeners
        {
            get { return _listeners ?? (_listeners = new List<Delegate>()); }
        }

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
                Listeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            if (listener == null || _listeners == null)
                return;
            // Unity removes every registration of the same target and method.
            _listeners.RemoveAll(d => d.Equals(listener));
        }

        public void RemoveAllListeners()
        {
            if (_listeners != null)
                _listeners.Clear();
        }

        protected Delegate[] Snapshot()
        {
            return _listeners == null || _listeners.Count == 0 ? Array.Empty<Delegate>() : _listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (var d in Snapshot())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
