// Stand-in for the Unity engine's audio components (AudioClip, AudioSource, AudioListener, AudioReverbZone): playback state follows the calls; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name is kept; the length, channel and frequency arguments are ignored,
            // while a Unity clip reports them.
            return new AudioClip { name = name };
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioListener : AudioBehaviour
    {
    }

    public sealed class AudioReverbZone : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip m_Clip;

        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private bool m_Paused;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            m_Paused = m_Playing;
        }

        public void UnPause()
        {
            m_Paused = false;
        }
    }
}
