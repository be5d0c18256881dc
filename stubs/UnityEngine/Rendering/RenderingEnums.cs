// Stand-in for the Unity engine's UnityEngine.Rendering enums (blend modes, shadow casting, graphics API).
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }

    public enum ShadowCastingMode
    {
        On = 1,
        ShadowsOnly = 3
    }

    public enum GraphicsDeviceType
    {
        Null = 4
    }
}
