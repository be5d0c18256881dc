// Stand-in for the Unity engine's Application, Debug and LogType: the log prints to standard output and raises
// Application.logMessageReceived; persistentDataPath comes from UNITY_PERSISTENT_DATA_PATH or the temp folder; Quit does the engine's quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string companyName { get { return "Chronosight"; } }
        public static string productName { get { return "Chronosight"; } }
        public static string unityVersion { get { return "2019.4.40f1"; } }
        public static int targetFrameRate { get; set; } = -1;

        // Stand-in only: true once Application.Quit has been called (the example stops on it).
        public static bool quitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityStandIn", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, productName + "_Data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { Quit(0); }

        /// <summary>
        /// The process keeps running and exitCode is ignored, unlike a Unity player, which exits; a
        /// second call does nothing.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            quitRequested = true;
            Lifecycle.SendToAll(Lifecycle.Message.OnApplicationQuit);
            // Then the engine destroys every scene object (OnDisable, OnDestroy); assets stay, as in EngineLoop.Reset.
            foreach (Object o in Registry.all.Snapshot())
                if (o is GameObject && ((GameObject)o).transform.parent == null) Lifecycle.DestroyNow(o);
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            quitRequested = false;
            targetFrameRate = -1;
        }
    }

    public class Debug
    {
        /// <summary>
        /// Always false here, while Unity reports true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            Console.WriteLine(type == LogType.Exception ? prefix + text + Environment.NewLine + stackTrace : prefix + text);
            // Ordinary logs, warnings and errors reach logMessageReceived with an empty stack
            // trace, where Unity supplies one.
            Application.Log(text, stackTrace ?? "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
    }
}
