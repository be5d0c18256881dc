// Stand-in for Unity's Post Processing Stack v2 (volumes, profiles, effect settings and their parameters): values are kept, nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter clamp = new FloatParameter { value = 65472f };
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter ldrLutContribution = new FloatParameter { value = 1f };
    }

    public sealed class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (var s in settings)
                if (s is T)
                    return (T)s;
            return null;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        private PostProcessProfile m_Profile;

        // The engine hands out a per-volume copy here; this stand-in hands out the shared profile itself.
        public PostProcessProfile profile
        {
            get
            {
                if (m_Profile == null)
                    m_Profile = sharedProfile;
                return m_Profile;
            }
            set { m_Profile = value; }
        }
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
    }
}
