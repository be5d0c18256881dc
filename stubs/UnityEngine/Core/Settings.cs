// Stand-in for the Unity engine's Screen, Resolution, QualitySettings, SystemInfo and Cursor: plain held values (the cursor keeps the image last set).
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public class Screen
    {
        static Resolution s_Current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        // A new start of the engine finds the desktop's mode again.
        static Screen()
        {
            EngineLoop.resetting += () => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow, 60);
        }

        public static int width { get { return s_Current.width; } }
        public static int height { get { return s_Current.height; } }
        public static Resolution currentResolution { get { return s_Current; } }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of five 60 Hz modes, where Unity lists the modes the display
                // supports.
                return new[]
                {
                    new Resolution { width = 800, height = 600, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 },
                    new Resolution { width = 2560, height = 1440, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            // The new mode applies at once here, whereas Unity switches when the current frame
            // ends; a refresh rate of zero or less is stored as 60.
            s_Current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
            fullScreenMode = fullscreenMode;
        }
    }

    public class QualitySettings
    {
        static int s_Level = 2;

        static QualitySettings()
        {
            EngineLoop.resetting += () => { s_Level = 2; vSyncCount = 1; };
        }

        // The project's quality levels: the game indexes them by its Quality values.
        public static string[] names { get { return new[] { "Potato", "Low", "Medium", "High", "Ultra" }; } }
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return s_Level; }

        /// <summary>
        /// applyExpensiveChanges is ignored here, while Unity uses it to decide whether costly
        /// changes such as anti-aliasing apply; only the clamped index is kept.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Math.Max(0, Math.Min(index, names.Length - 1));
        }
    }

    public enum DeviceType
    {
        Desktop = 3
    }

    public class SystemInfo
    {
        /// <summary>
        /// These values are fixed, where Unity reports the machine's actual device.
        /// </summary>
        public static string deviceModel { get { return "Stand-in PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    /// <summary>
    /// Declares no members, whereas Unity's CursorMode has Auto and ForceSoftware.
    /// </summary>
    public enum CursorMode
    {
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;

        // Stand-in only (not in Unity): the image that the screen shows, as last set.
        public static Texture2D image { get; private set; }

        /// <summary>
        /// The hotspot and mode are ignored, where Unity uses them to place and draw the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { image = texture; }
    }
}
