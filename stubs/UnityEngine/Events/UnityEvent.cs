// Stand-in for Unity: UnityEvent, the events a script exposes, with the listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// The listeners of an event, called in the order they were added. They are run-time
    /// listeners: Instantiate does not copy them.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only run-time listeners exist here; a Unity event also keeps persistent listeners set in
        /// the Inspector and calls them too.
        /// </summary>
        readonly List<Delegate> mListeners = new List<Delegate>();

        internal void Add(Delegate listener)
        {
            mListeners.Add(listener);
        }

        internal void Remove(Delegate listener)
        {
            // Removes only the first entry of a listener added twice, whereas Unity's
            // RemoveListener removes every matching call.
            mListeners.Remove(listener);
        }

        internal Delegate[] Listeners => mListeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (Delegate listener in Listeners)
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Listeners)
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate listener in Listeners)
            {
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
            }
        }
    }
}
