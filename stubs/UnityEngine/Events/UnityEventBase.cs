// Stand-in for the Unity engine's UnityEventBase: the runtime listener list shared by every UnityEvent, and the persistent
// listeners that a scene or prefab holds (a target object and its method's name, copied with the object by Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners = new List<Delegate>();

        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool hasBoolArgument;
            public bool boolArgument;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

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

        // Stand-in only (the editor's UnityEventTools.AddPersistentListener and AddBoolPersistentListener): the call's
        // target must be an object; a copy of it calls the same method on the copy of its target.
        public void AddPersistentListener(UnityAction call)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
        }

        public void AddPersistentListener(UnityAction<bool> call, bool argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, hasBoolArgument = true, boolArgument = argument });
        }

        // The persistent listeners run first, each while its target is not destroyed, as in Unity.
        internal void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                if (call.hasBoolArgument)
                    ((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), call.target, call.methodName))(call.boolArgument);
                else
                    ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), call.target, call.methodName))();
            }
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
