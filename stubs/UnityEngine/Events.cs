// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent). Written from the callers in src and Unity's documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>The listeners of an event; those the scene wires (the player's) and those added at run time are alike here.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        internal void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }

        internal void RemoveDelegate(Delegate d) { listeners.Remove(d); }

        /// <summary>A copy with the same listeners, for Instantiate (Unity copies the wired listeners with the object).</summary>
        internal T CopyTo<T>(T copy) where T : UnityEventBase
        {
            copy.listeners.AddRange(listeners);
            return copy;
        }

        // Listeners added or removed during Invoke take effect from the next Invoke.
        internal Delegate[] Snapshot() { return listeners.ToArray(); }

        public override string ToString() { return GetType().Name + " (" + listeners.Count + " listeners)"; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
