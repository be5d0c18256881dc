// Stand-in for the Unity engine's VideoPlayer: play state only, no video is decoded.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }
}
