// Stand-in for the Unity engine's UnityEventBase: the runtime listener list shared by every UnityEvent (no persistent listeners, since there are no scenes).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners = new List<Delegate>();

        private List<Delegate> Listeners
        {
            get
            {
                if (listeners == null)
                    listeners = new List<Delegate>();
                return listeners;
            }
        }

        internal void AddCall(Delegate call)
        {
            if (call != null)
                Listeners.Add(call);
        }

        // Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
        internal Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }
}
