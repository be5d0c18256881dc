// Stand-in for the Unity engine's VideoPlayer: a component the game only enables and disables; no video is decoded.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
    }
}
