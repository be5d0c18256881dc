// Stand-in for the Unity engine's Instantiate: clones a GameObject hierarchy and its components' fields as Unity's
// serializer would (lists, arrays and [Serializable] classes copied; references into the clone remapped to it;
// non-serializable fields keep the clone's constructor values), then runs Awake/OnEnable on the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Keep = new object();
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component srcComponent = original as Component;
            GameObject srcGo = srcComponent != null ? srcComponent.m_GameObject : original as GameObject;
            if (srcGo == null)
            {
                Object copy = (Object)original.ShallowClone();
                copy.Reidentify();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, Object> map = new Dictionary<object, Object>(new RefComparer());
            List<Component> created = new List<Component>();
            Lifecycle.BeginDefer();
            try
            {
                GameObject root = CloneTree(srcGo, map, created);
                foreach (KeyValuePair<object, Object> pair in map)
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                root.name = srcGo.name + "(Clone)";

                Transform src = srcGo.m_Transform;
                Transform t = root.m_Transform;
                if (parent == null)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                }
                else
                {
                    t.SetParent(parent, false);
                }
                foreach (Component c in created) Lifecycle.RequestActivate(c);
            }
            finally
            {
                Lifecycle.EndDefer();
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, Object> map, List<Component> created)
        {
            GameObject go = new GameObject(src.name, true);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(n);
                Lifecycle.Register(n);
                map[c] = n;
                created.Add(n);
            }
            foreach (Transform ch in src.m_Transform.m_Children)
            {
                GameObject child = CloneTree(ch.m_GameObject, map, created);
                child.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(child.m_Transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, Object> map, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    // Private fields without [SerializeField] are copied from the original too;
                    // Unity's Instantiate copies only serialized fields, so such a field on a
                    // Unity clone keeps its constructor or initializer value.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                    if (v != Keep) f.SetValue(dst, v);
                }
            }
        }

        // As Unity's serializer does for a new component or asset: null serialized strings, lists, arrays and
        // [Serializable] class fields (UnityEvents among them) are given empty values.
        internal static void FillSerialized(object obj, int depth = 0)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = obj.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.GetValue(obj) != null || f.IsDefined(typeof(NonSerializedAttribute), false)
                        || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type ft = f.FieldType, element = ElementType(ft);
                    if (ft == typeof(string)) f.SetValue(obj, "");
                    else if (element != null && Copyable(element))
                        f.SetValue(obj, ft.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft) && depth < MaxDepth && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object v = Activator.CreateInstance(ft);
                        FillSerialized(v, depth + 1);
                        f.SetValue(obj, v);
                    }
                }
            }
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool Copyable(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) || IsPlain(t) || IsSerializableClass(t);
        }

        static object CopyValue(object v, Type declared, Dictionary<object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(declared))
            {
                Object o;
                if (v != null && map.TryGetValue(v, out o)) return o;
                return v;
            }
            if (IsPlain(declared)) return v;
            Type element = ElementType(declared);
            if (element != null)
            {
                if (!Copyable(element)) return Keep;
                if (v == null) return null;
                IList srcList = (IList)v;
                IList list;
                if (declared.IsArray) list = Array.CreateInstance(element, srcList.Count);
                else list = (IList)Activator.CreateInstance(declared);
                for (int i = 0; i < srcList.Count; i++)
                {
                    object e = CopyValue(srcList[i], element, map, depth + 1);
                    if (declared.IsArray) list[i] = e;
                    else list.Add(e);
                }
                return list;
            }
            if (IsSerializableClass(declared))
            {
                if (v == null || depth >= MaxDepth) return null;
                Type actual = v.GetType();
                object copy;
                try
                {
                    copy = Activator.CreateInstance(actual, true);
                }
                catch (MissingMethodException)
                {
                    copy = RuntimeHelpers.GetUninitializedObject(actual);
                }
                CopyFields(v, copy, actual, map, depth + 1);
                return copy;
            }
            return Keep;
        }

        class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
