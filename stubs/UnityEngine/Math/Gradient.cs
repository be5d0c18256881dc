// Stand-in for the Unity engine's Gradient and its colour keys (nothing reads a key's colour, so keys are empty).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[2];
    }
}
