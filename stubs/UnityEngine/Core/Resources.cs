// Stand-in for the Unity engine's ScriptableObject and Resources: Resources.Load<T>(path) reads
// <AppContext.BaseDirectory>/Resources/<path>.json into a new T (public and [SerializeField] fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Create(type);
            so.Wake();
            return so;
        }

        internal static ScriptableObject Create(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(so);
            return so;
        }

        internal void Wake()
        {
            Lifecycle.Call(this, Lifecycle.Message.Awake);
            Lifecycle.Call(this, Lifecycle.Message.OnEnable);
        }
    }

    public sealed class Resources
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializeFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            bool isAsset = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance);
            // Every call builds a new object from the file, so two loads of one path give two
            // different objects, unlike Unity, which returns the same loaded asset.
            Object obj = isAsset ? ScriptableObject.Create(systemTypeInstance) : (Object)Activator.CreateInstance(systemTypeInstance, true);
            JsonConvert.PopulateObject(File.ReadAllText(file), obj, s_Settings);
            obj.name = Path.GetFileName(path);
            if (isAsset) ((ScriptableObject)obj).Wake();
            return obj;
        }

        class SerializeFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // The base list also holds public properties, so the JSON can set them, which
                // Unity's serializer never does because it writes fields only.
                List<MemberInfo> list = base.GetSerializableMembers(objectType);
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = objectType; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                        if (f.IsDefined(typeof(SerializeField), true) && !list.Contains(f)) list.Add(f);
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo)
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }
    }
}
