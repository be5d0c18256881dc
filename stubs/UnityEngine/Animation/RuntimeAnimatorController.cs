// Stand-in for the Unity engine's RuntimeAnimatorController: a controller asset (parameters, states, transitions) in a JSON-friendly form;
// a state may carry the CanvasGroup values that its clip sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class Parameter
        {
            public string name;
            public AnimatorControllerParameterType type = AnimatorControllerParameterType.Bool;
            public bool defaultBool;
            public float defaultFloat;
            public int defaultInt;
        }

        [Serializable]
        public class State
        {
            public string name;
            public float length;
            public bool loop;
            public string[] behaviours;
            public AnimationEvent[] events;
            public CanvasGroupValues canvasGroup;
        }

        // The CanvasGroup values that a state's clip sets on the Animator's object (a UI panel's look and reach).
        [Serializable]
        public class CanvasGroupValues
        {
            public float alpha = 1f;
            public bool interactable = true;
            public bool blocksRaycasts = true;
        }

        [Serializable]
        public class Condition
        {
            public string parameter;
            public bool value = true;
        }

        // from "Any State" (or empty) = any state; no conditions = leaves after the state's length (exit time).
        [Serializable]
        public class Transition
        {
            public string from;
            public string to;
            public Condition[] conditions;
        }

        [SerializeField] internal Parameter[] parameters = new Parameter[0];
        [SerializeField] internal string defaultState = null;
        [SerializeField] internal State[] states = new State[0];
        [SerializeField] internal Transition[] transitions = new Transition[0];

        private AnimationClip[] clips;

        /// <summary>
        /// Gives one clip per state that carries only the state's name, built on first use and then
        /// cached, so later state changes are not seen; Unity returns the clip assets the
        /// controller actually uses.
        /// </summary>
        public AnimationClip[] animationClips
        {
            get
            {
                if (clips == null)
                {
                    clips = new AnimationClip[states.Length];
                    for (int i = 0; i < states.Length; i++)
                        clips[i] = new AnimationClip { name = states[i].name };
                }
                return clips;
            }
        }

        internal int StateIndex(int hash)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if (Animator.StringToHash(states[i].name) == hash || Animator.StringToHash("Base Layer." + states[i].name) == hash)
                    return i;
            }
            return -1;
        }

        internal static bool IsAny(string from)
        {
            return string.IsNullOrEmpty(from) || from == "Any State";
        }

        private static readonly Dictionary<string, Type> behaviourTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Unity keeps state machine behaviours as serialized objects in the controller; here they
        /// are named by type, matched by full or short name, and every lookup result is cached,
        /// including null for a name that matches nothing.
        /// </summary>
        internal static Type FindBehaviourType(string typeName)
        {
            Type found;
            if (behaviourTypes.TryGetValue(typeName, out found))
                return found;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                {
                    if (t != null && (t.FullName == typeName || t.Name == typeName) && typeof(StateMachineBehaviour).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            behaviourTypes[typeName] = found;
            return found;
        }
    }
}
