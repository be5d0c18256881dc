// Stand-in for the Unity engine's Object: destroyed-is-null semantics, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        [NonSerialized] internal int m_InstanceID = ++s_nextId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] string m_Name = "";

        public Object()
        {
            Registry.all.Add(this);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return Compare(this, o);
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Compare(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return Compare(x, y); }
        public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
        public static implicit operator bool(Object exists) { return !Compare(exists, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            Lifecycle.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            if (go == null) return;
            // Always moves the root of the object's hierarchy, so passing a child carries its root
            // and siblings along. Unity instead warns that this only works for root GameObjects or
            // components on them.
            go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Returns the first match in creation order, whereas Unity promises no order among
            // several matches.
            foreach (Object o in Registry.all)
                if (IsFindable(o, typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Registry.all)
                if (IsFindable(o, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        static bool IsFindable(Object o, Type type)
        {
            if (o.m_Destroyed || !type.IsInstanceOfType(o)) return false;
            Component c = o as Component;
            if (c != null) return c.gameObject != null && c.gameObject.activeInHierarchy;
            GameObject go = o as GameObject;
            if (go != null) return go.activeInHierarchy;
            return true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        internal object ShallowClone() { return MemberwiseClone(); }

        internal void Reidentify()
        {
            m_InstanceID = ++s_nextId;
            m_Destroyed = false;
            Registry.all.Add(this);
        }
    }

    // Every live engine object, in creation order (FindObjectOfType and the frame loop walk it).
    internal static class Registry
    {
        internal static readonly HashList all = new HashList();
    }

    // Ordered set with cheap removal: destroyed entries are dropped lazily.
    internal class HashList : IEnumerable<Object>
    {
        readonly List<Object> list = new List<Object>();
        int dead;

        public void Add(Object o) { list.Add(o); }

        public void MarkDead() { dead++; }

        public void Compact()
        {
            if (dead == 0) return;
            list.RemoveAll(o => o.m_Destroyed);
            dead = 0;
        }

        public IEnumerator<Object> GetEnumerator()
        {
            int n = list.Count;
            for (int i = 0; i < n && i < list.Count; i++)
            {
                Object o = list[i];
                if (!o.m_Destroyed) yield return o;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public List<Object> Snapshot()
        {
            List<Object> copy = new List<Object>(list.Count);
            foreach (Object o in list) if (!o.m_Destroyed) copy.Add(o);
            return copy;
        }
    }
}
