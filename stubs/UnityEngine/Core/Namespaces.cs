// Stand-in for the Unity engine's UnityEngine.SocialPlatforms namespace: CentralTimeline.cs only imports it, so one
// empty type keeps that using compiling (UnityEngine.Animations is declared in Animation/Animations.cs).
namespace UnityEngine.SocialPlatforms
{
    public enum UserScope
    {
    }
}
