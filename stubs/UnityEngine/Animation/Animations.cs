// Stand-in for the Unity engine's UnityEngine.Animations namespace (only imported by the game; Axis is its one declared type here).
using System;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}
