// Stand-in for the Unity engine's SceneManagement: scenes are filled by builders that the host registers
// (SceneManager.RegisterSceneBuilder is stand-in-only API); loads finish over a couple of frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        static int s_NextHandle;

        internal readonly string name;
        internal readonly int handle = ++s_NextHandle;
        internal bool isLoaded;
        internal bool unloading;

        internal SceneData(string name)
        {
            this.name = name;
        }

        internal List<GameObject> Roots()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Object o in Registry.all)
            {
                GameObject go = o as GameObject;
                if (go != null && go.m_Transform.m_Parent == null && go.m_Scene == this) list.Add(go);
            }
            return list;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public int handle { get { return m_Data != null ? m_Data.handle : 0; } }
        public string name { get { return m_Data != null ? m_Data.name : null; } }
        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.handle == rhs.handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.handle != rhs.handle; }
        public override bool Equals(object other) { return other is Scene && this == (Scene)other; }
        public override int GetHashCode() { return handle; }
    }

    public class SceneManager
    {
        const string InitialSceneName = "Main";

        class Op
        {
            public AsyncOperation op;
            public string name;
            public LoadSceneMode mode;
            public SceneData unload;
            public bool sync;
            public int stage;
        }

        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_BuildList = new List<string> { InitialSceneName };
        static readonly List<Op> s_Ops = new List<Op>();
        static SceneData s_Active;
        static SceneData s_Building;
        static SceneData s_DontDestroy;

        static SceneManager() { Reset(); }

        internal static SceneData CreationScene { get { return s_Building ?? s_Active; } }
        internal static SceneData DontDestroyScene { get { return s_DontDestroy; } }

        // Stand-in only: the builder creates the scene's objects when a scene of that name loads.
        public static void RegisterSceneBuilder(string sceneName, Action build)
        {
            s_Builders[sceneName] = build;
            if (!s_BuildList.Contains(sceneName)) s_BuildList.Add(sceneName);
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Builders.Clear();
            s_BuildList.Clear();
            s_BuildList.Add(InitialSceneName);
            s_Ops.Clear();
            s_Building = null;
            s_Active = new SceneData(InitialSceneName) { isLoaded = true };
            s_Scenes.Add(s_Active);
            s_DontDestroy = new SceneData("DontDestroyOnLoad") { isLoaded = true };
        }

        public static int sceneCount { get { return s_Scenes.Count; } }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Scenes.Count) throw new ArgumentException("Invalid scene index");
            return new Scene(s_Scenes[index]);
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.isLoaded || !s_Scenes.Contains(scene.m_Data)) return false;
            s_Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            // Only an exact name matches here, whereas Unity also accepts a scene's path.
            foreach (SceneData d in s_Scenes)
                if (d.name == name) return new Scene(d);
            return default(Scene);
        }

        static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= s_BuildList.Count)
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build settings");
            return s_BuildList[buildIndex];
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Ops.Add(new Op { op = new AsyncOperation(), name = sceneName, mode = mode, sync = true });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Op op = new Op { op = new AsyncOperation(), name = sceneName, mode = mode };
            s_Ops.Add(op);
            return op.op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.m_Data;
            if (d == null || !d.isLoaded || d.unloading || !s_Scenes.Contains(d)) return null;
            int remaining = 0;
            foreach (SceneData s in s_Scenes)
                if (s.isLoaded && !s.unloading) remaining++;
            if (remaining <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + d.name + " is not supported.");
                return null;
            }
            d.unloading = true;
            Op op = new Op { op = new AsyncOperation(), unload = d };
            s_Ops.Add(op);
            return op.op;
        }

        // Called once a frame by EngineLoop.
        internal static void Process()
        {
            bool blocked = false;
            foreach (Op op in s_Ops.ToArray())
            {
                if (op.unload != null)
                {
                    Unload(op.unload);
                    s_Ops.Remove(op);
                    op.op.Complete();
                    continue;
                }
                if (!op.sync)
                {
                    op.stage++;
                    if (op.stage == 1 || blocked || !op.op.allowSceneActivation)
                    {
                        // Progress goes straight to 0.9 on the first processed frame, whereas
                        // Unity raises it in steps as the scene loads.
                        op.op.m_Progress = 0.9f;
                        blocked = true;
                        continue;
                    }
                }
                s_Ops.Remove(op);
                Load(op.name, op.mode);
                op.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in s_Scenes.ToArray()) Unload(s);
            }
            SceneData d = new SceneData(name) { isLoaded = true };
            s_Scenes.Add(d);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = d;
            Action build;
            // A name with no builder still loads, as an empty scene, so a misspelt name gives no
            // error, whereas Unity refuses a scene that is not in the build settings.
            if (!s_Builders.TryGetValue(name, out build)) return;
            SceneData previous = s_Building;
            s_Building = d;
            Lifecycle.BeginDefer();
            try
            {
                build();
            }
            finally
            {
                s_Building = previous;
                Lifecycle.EndDefer();
            }
        }

        static void Unload(SceneData d)
        {
            foreach (GameObject go in d.Roots()) Lifecycle.DestroyNow(go);
            d.isLoaded = false;
            d.unloading = false;
            s_Scenes.Remove(d);
            if (s_Active == d) s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
        }
    }
}
