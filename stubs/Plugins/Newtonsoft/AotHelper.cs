// Stand-in for the Unity fork of Json.NET's AotHelper: IL2CPP code-stripping hints, nothing to do on .NET.
namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureType<T>()
        {
        }

        public static void EnsureList<T>()
        {
        }
    }
}
