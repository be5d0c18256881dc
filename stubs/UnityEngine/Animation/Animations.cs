// Stand-in for the Unity engine's UnityEngine.Animations namespace: the game only imports it, so one empty type keeps
// that using compiling.
namespace UnityEngine.Animations
{
    public enum Axis
    {
    }
}
