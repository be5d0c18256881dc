// Stand-in for Unity's Post Processing Stack v2 (volumes, profiles, effect settings and their parameter overrides): values are kept, nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class ParameterOverride
    {
        public bool overrideState;
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() { }

        public ParameterOverride(T value, bool overrideState = false)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(ParameterOverride<T> prop) { return prop.value; }
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = false };
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter clamp = new FloatParameter { value = 65472f };
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter ldrLutContribution = new FloatParameter { value = 1f };
    }

    public sealed class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            T effect = CreateInstance<T>();
            settings.Add(effect);
            return effect;
        }

        public bool HasSettings<T>() where T : PostProcessEffectSettings
        {
            return GetSetting<T>() != null;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (var s in settings)
                if (s is T)
                    return (T)s;
            return null;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = GetSetting<T>();
            return outSetting != null;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float weight = 1f;
        public float priority;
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
