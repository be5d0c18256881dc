// Stand-in for the Unity fork of Json.NET's AotHelper: IL2CPP code-stripping hints, nothing to do on .NET.
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureType<T>()
        {
            GC.KeepAlive(typeof(T));
        }

        public static void EnsureList<T>()
        {
            GC.KeepAlive(typeof(List<T>));
        }
    }
}
