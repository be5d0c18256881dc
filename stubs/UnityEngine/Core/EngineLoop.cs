// Stand-in for the Unity engine's player loop. EngineLoop is stand-in-only API (not in Unity): tests and the example
// step frames with it. Lifecycle sends the MonoBehaviour messages; Invoker runs MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Stand-in hook for other engine stand-in files that keep static state.
        internal static event Action resetting;

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Coroutines.s_InFrame = true;
            Input.BeginFrame();
            SceneManager.Process();
            Lifecycle.RunStarts();
            // FixedUpdate is sent exactly once per Step, whatever deltaTime is; Unity instead runs
            // FixedUpdate zero or more times per frame, depending on how much time has built up
            // against the fixed timestep.
            Lifecycle.Send(Lifecycle.Message.FixedUpdate);
            Lifecycle.Send(Lifecycle.Message.Update);
            Invoker.RunDue();
            Coroutines.Run(false);
            Lifecycle.Send(Lifecycle.Message.LateUpdate);
            // OnGUI is sent once per Step here; Unity calls OnGUI at least twice per frame (for
            // the Layout and Repaint events) and again for each input event.
            Lifecycle.Send(Lifecycle.Message.OnGUI);
            GUIDevice.EndPass();
            Coroutines.Run(true);
            Lifecycle.ProcessDestroyQueue();
            Coroutines.s_InFrame = false;
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / deltaTime - 1e-4));
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        public static void Reset()
        {
            // Scene objects go; assets (materials, sprites, ScriptableObjects...) that statics may hold stay alive.
            foreach (Object o in Registry.all.Snapshot())
            {
                if (!(o is GameObject) && !(o is Component)) continue;
                o.m_Destroyed = true;
                Registry.all.MarkDead();
            }
            Registry.all.Compact();
            Lifecycle.Clear();
            Coroutines.Clear();
            Coroutines.s_InFrame = false;
            Invoker.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            SceneManager.Reset();
            if (resetting != null) resetting();
        }
    }

    internal static class Lifecycle
    {
        internal enum Message { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnGUI, Count }

        static readonly Dictionary<Type, MethodInfo[]> s_Cache = new Dictionary<Type, MethodInfo[]>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_DelayedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<List<Component>> s_Deferred = new List<List<Component>>();

        internal static void Clear()
        {
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroy.Clear();
            s_Deferred.Clear();
        }

        static MethodInfo[] Messages(Type type)
        {
            MethodInfo[] m;
            if (s_Cache.TryGetValue(type, out m)) return m;
            m = new MethodInfo[(int)Message.Count];
            for (int i = 0; i < m.Length; i++) m[i] = FindMethod(type, ((Message)i).ToString());
            s_Cache[type] = m;
            return m;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(flags))
                    if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition) return mi;
            }
            return null;
        }

        internal static object Call(Object target, Message msg)
        {
            return Invoke(target, Messages(target.GetType())[(int)msg]);
        }

        internal static object CallByName(Object target, string methodName)
        {
            return Invoke(target, FindMethod(target.GetType(), methodName));
        }

        static object Invoke(Object target, MethodInfo m)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Register(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null) s_Behaviours.Add(b);
        }

        // While a scene builds or a clone is made, Awake/OnEnable wait until its objects are complete.
        internal static void BeginDefer() { s_Deferred.Add(new List<Component>()); }

        internal static void EndDefer()
        {
            List<Component> list = s_Deferred[s_Deferred.Count - 1];
            s_Deferred.RemoveAt(s_Deferred.Count - 1);
            for (int i = 0; i < list.Count; i++) Activate(list[i]);
        }

        internal static void RequestActivate(Component c)
        {
            if (s_Deferred.Count > 0)
            {
                List<Component> top = s_Deferred[s_Deferred.Count - 1];
                if (!top.Contains(c)) top.Add(c);
            }
            else Activate(c);
        }

        static void Activate(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return;
            Behaviour b = c as Behaviour;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (b != null) Call(b, Message.Awake);
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            if (b != null && b.enabled && !b.m_OnEnabled) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.m_OnEnabled) return;
            b.m_OnEnabled = true;
            Call(b, Message.OnEnable);
            if (!b.m_Started && !b.m_StartQueued)
            {
                b.m_StartQueued = true;
                s_StartQueue.Add(b);
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_OnEnabled) return;
            b.m_OnEnabled = false;
            Call(b, Message.OnDisable);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) RequestActivate(c);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && go.activeInHierarchy) ActivateTree(ch.m_GameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null) Disable(b);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Coroutines.StopAll(mb);
            }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) DeactivateTree(ch.m_GameObject);
        }

        internal static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                Behaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (Behaviour b in batch)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    IEnumerator routine = Call(b, Message.Start) as IEnumerator;
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (routine != null && mb != null && !mb.m_Destroyed) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void Send(Message msg)
        {
            Behaviour[] list = s_Behaviours.ToArray();
            foreach (Behaviour b in list)
            {
                if (b.m_Started && b.isActiveAndEnabled) Call(b, msg);
            }
        }

        internal static void SendToAll(Message msg)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken) Call(b, msg);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) s_DelayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        internal static void ProcessDestroyQueue()
        {
            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_DelayedDestroy[i].Key <= Time.time)
                {
                    s_DestroyQueue.Add(s_DelayedDestroy[i].Value);
                    s_DelayedDestroy.RemoveAt(i);
                }
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Registry.all.Compact();
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            GameObject go = o as GameObject;
            Component c = o as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                go.m_Transform.DetachFromParent();
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (c != null)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                if (o is ScriptableObject) Call(o, Message.OnDestroy);
                o.m_Destroyed = true;
                Registry.all.MarkDead();
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            go.m_Destroyed = true;
            Registry.all.MarkDead();
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                Disable(b);
                if (b.m_Awoken) Call(b, Message.OnDestroy);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Coroutines.StopAll(mb);
            c.m_Destroyed = true;
            Registry.all.MarkDead();
        }
    }

    internal static class Invoker
    {
        class Entry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public int frame;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Clear() { s_Entries.Clear(); }

        internal static void Add(MonoBehaviour mb, string method, float delay)
        {
            s_Entries.Add(new Entry { target = mb, method = method, time = Time.time + delay, frame = Time.frameCount });
        }

        internal static void RunDue()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.target.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (Time.time < e.time || e.frame >= Time.frameCount) continue;
                s_Entries.Remove(e);
                // A method name that FindMethod cannot resolve is dropped here without any
                // message; Unity logs an error saying that the invoked method couldn't be called.
                Lifecycle.CallByName(e.target, e.method);
            }
        }
    }
}
