// Stand-in for the Unity engine's audio components (AudioClip, AudioSource, AudioListener, AudioReverbZone): playback state follows the calls and the clip's length; no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioReverbZone : Behaviour
    {
    }

    // Playback runs on unscaled time; a clip without a length plays until stopped.
    public sealed class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private AudioMixerGroup m_Output;

        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private bool m_Paused;
        [System.NonSerialized] private float m_StartClock;
        [System.NonSerialized] private float m_StartPosition;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_StartPosition = Position; m_StartClock = Time.unscaledTime; m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }

        private float Position
        {
            get { return m_Playing && !m_Paused ? m_StartPosition + (Time.unscaledTime - m_StartClock) * m_Pitch : m_StartPosition; }
        }

        private float ClipLength { get { return m_Clip != null ? m_Clip.length : 0f; } }

        private void Refresh()
        {
            if (m_Playing && !m_Loop && ClipLength > 0f && Position >= ClipLength)
            {
                m_Playing = false;
                m_Paused = false;
                m_StartPosition = 0f;
            }
        }

        public bool isPlaying
        {
            get { Refresh(); return m_Playing && !m_Paused; }
        }

        public float time
        {
            get
            {
                Refresh();
                float position = Position;
                return m_Loop && ClipLength > 0f ? position % ClipLength : position;
            }
            set
            {
                m_StartPosition = value;
                m_StartClock = Time.unscaledTime;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartPosition = 0f;
            m_StartClock = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_StartPosition = 0f;
        }

        public void Pause()
        {
            Refresh();
            if (m_Playing && !m_Paused)
            {
                m_StartPosition = Position;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Playing && m_Paused)
            {
                m_Paused = false;
                m_StartClock = Time.unscaledTime;
            }
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
