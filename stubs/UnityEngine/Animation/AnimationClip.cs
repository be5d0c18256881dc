// Stand-in for the Unity engine's AnimationClip, AnimationEvent and AnimatorClipInfo: the clip an Animator reports and the events it fires.
using System;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    [Serializable]
    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;

        public AnimationClip clip { get { return m_Clip; } }
        public float weight { get { return m_Weight; } }
    }
}
