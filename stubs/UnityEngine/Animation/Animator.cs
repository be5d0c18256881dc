// Stand-in for the Unity engine's Animator: a parameter store that runs its RuntimeAnimatorController (states, bool/trigger transitions, exit time, StateMachineBehaviours, clip events, the IK pass);
// entering a state sets the CanvasGroup values that the state's clip sets.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AvatarIKGoal
    {
        RightHand = 3
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_NormalizedTime;

        public float normalizedTime { get { return m_NormalizedTime; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;

        // Runtime state; rebuilt when it belongs to another Animator (a clone made by Instantiate starts fresh).
        [NonSerialized] private Runtime rt;

        private class Param
        {
            public string name;
            public int hash;
            public AnimatorControllerParameterType type;
            public float f;
            public int i;
            public bool b;
        }

        private class Runtime
        {
            public Animator owner;
            public List<Param> parameters = new List<Param>();
            public int state = -1;
            public float time;
            public int pending = -1;
            public float pendingTime;
            public StateMachineBehaviour[][] behaviours;
        }

        private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        public static int StringToHash(string name)
        {
            int hash = (int)Crc32.Compute(System.Text.Encoding.UTF8.GetBytes(name ?? ""));
            hashNames[hash] = name;
            return hash;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; rt = null; }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

        private Runtime R
        {
            get
            {
                if (rt == null || rt.owner != this)
                {
                    rt = new Runtime { owner = this };
                    if (m_Controller != null)
                    {
                        foreach (var p in m_Controller.parameters)
                            rt.parameters.Add(new Param { name = p.name, hash = StringToHash(p.name), type = p.type, b = p.defaultBool, f = p.defaultFloat, i = p.defaultInt });
                        rt.behaviours = new StateMachineBehaviour[m_Controller.states.Length][];
                    }
                }
                return rt;
            }
        }

        // Parameters are the controller's, plus any set by name without one (the store grows as it is written).
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = R.parameters;
                var result = new AnimatorControllerParameter[list.Count];
                for (int i = 0; i < list.Count; i++)
                    result[i] = new AnimatorControllerParameter { name = list[i].name, type = list[i].type };
                return result;
            }
        }

        private Param Find(int hash, AnimatorControllerParameterType type, bool create)
        {
            foreach (var p in R.parameters)
                if (p.hash == hash)
                    return p;
            if (!create)
                return null;
            string name;
            hashNames.TryGetValue(hash, out name);
            // Unity instead warns that the parameter does not exist and adds nothing.
            var added = new Param { name = name, hash = hash, type = type };
            R.parameters.Add(added);
            return added;
        }

        // An Animator on an inactive object does not take parameter changes.
        private Param Writable(int hash, AnimatorControllerParameterType type)
        {
            return gameObject.activeInHierarchy ? Find(hash, type, true) : null;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { var p = Writable(id, AnimatorControllerParameterType.Bool); if (p != null) p.b = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { var p = Find(id, 0, false); return p != null && p.b; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(string name) { var p = Find(StringToHash(name), 0, false); return p != null ? p.f : 0f; }
        public void SetFloat(int id, float value) { var p = Writable(id, AnimatorControllerParameterType.Float); if (p != null) p.f = value; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { var p = Writable(id, AnimatorControllerParameterType.Int); if (p != null) p.i = value; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { var p = Writable(id, AnimatorControllerParameterType.Trigger); if (p != null) p.b = true; }
        public void ResetTrigger(int id) { var p = Find(id, 0, false); if (p != null && gameObject.activeInHierarchy) p.b = false; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        // Takes effect at the Animator's next update, as in the engine.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (m_Controller == null || !gameObject.activeInHierarchy)
                return;
            int index = m_Controller.StateIndex(stateNameHash);
            if (index < 0)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            R.pending = index;
            // The default time restarts even the state already playing; Unity's Play with no time
            // leaves the current state running where it is.
            R.pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>
        /// The duration is ignored: the target is entered at the next update with no blend, whereas
        /// Unity cross-fades over fixedTransitionDuration seconds.
        /// </summary>
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            Play(stateHashName, layer, 0f);
            if (R.pending >= 0)
            {
                float length = m_Controller.states[R.pending].length;
                R.pendingTime = length > 0f ? fixedTimeOffset / length : 0f;
            }
        }

        /// <summary>
        /// layerIndex is ignored, as are the layer arguments of Play; there is one layer here,
        /// while Unity keeps a state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_Controller == null)
                return default(AnimatorStateInfo);
            int index = R.state >= 0 ? R.state : DefaultState();
            return index < 0 ? default(AnimatorStateInfo) : Info(index, R.state >= 0 ? R.time : 0f);
        }

        /// <summary>
        /// These do nothing here; Unity applies them to a humanoid's IK goals and look-at during
        /// OnAnimatorIK.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }

        private int DefaultState()
        {
            int index = m_Controller.StateIndex(StringToHash(m_Controller.defaultState ?? ""));
            return index < 0 && m_Controller.states.Length > 0 ? 0 : index;
        }

        private AnimatorStateInfo Info(int index, float time)
        {
            var s = m_Controller.states[index];
            return new AnimatorStateInfo
            {
                m_Name = StringToHash(s.name),
                m_FullPath = StringToHash("Base Layer." + s.name),
                m_NormalizedTime = s.length > 0f ? time / s.length : 1f
            };
        }

        private StateMachineBehaviour[] Behaviours(int index)
        {
            var r = R;
            if (r.behaviours[index] == null)
            {
                var names = m_Controller.states[index].behaviours ?? new string[0];
                var list = new List<StateMachineBehaviour>();
                foreach (var typeName in names)
                {
                    Type type = RuntimeAnimatorController.FindBehaviourType(typeName);
                    if (type == null)
                        Debug.LogWarning("Animator: no StateMachineBehaviour type named " + typeName);
                    else
                        list.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(type));
                }
                r.behaviours[index] = list.ToArray();
            }
            return r.behaviours[index];
        }

        // Returns false when a callback replaced this Animator's runtime (disabled, destroyed, controller changed).
        private bool Enter(Runtime r, int index, float time)
        {
            r.state = index;
            r.time = time;
            var values = m_Controller.states[index].canvasGroup;
            var group = values != null ? GetComponent<CanvasGroup>() : null;
            if (group != null)
            {
                group.alpha = values.alpha;
                group.interactable = values.interactable;
                group.blocksRaycasts = values.blocksRaycasts;
            }
            var info = Info(index, time);
            // Only OnStateEnter and OnStateExit are called here; Unity also calls OnStateUpdate on
            // each frame the state runs.
            foreach (var b in Behaviours(index))
            {
                b.OnStateEnter(this, info, 0);
                if (rt != r) return false;
            }
            return true;
        }

        private bool Exit(Runtime r)
        {
            var info = Info(r.state, r.time);
            foreach (var b in Behaviours(r.state))
            {
                b.OnStateExit(this, info, 0);
                if (rt != r) return false;
            }
            return true;
        }

        private bool Switch(Runtime r, int index, float time)
        {
            if (r.state >= 0 && !Exit(r))
                return false;
            return Enter(r, index, time);
        }

        /// <summary>
        /// A condition tests only whether the parameter is nonzero or true; Unity's conditions also
        /// compare floats and ints against a threshold with Greater, Less, Equals or NotEqual.
        /// </summary>
        private bool ConditionsMet(RuntimeAnimatorController.Transition t)
        {
            foreach (var c in t.conditions)
            {
                var p = Find(StringToHash(c.parameter), 0, false);
                bool value = p != null && (p.type == AnimatorControllerParameterType.Float ? p.f != 0f : p.type == AnimatorControllerParameterType.Int ? p.i != 0 : p.b);
                if (value != c.value)
                    return false;
            }
            return true;
        }

        // An Any State transition re-enters its own target only on a trigger.
        private bool HasTrigger(RuntimeAnimatorController.Transition t)
        {
            if (t.conditions != null)
                foreach (var c in t.conditions)
                {
                    var p = Find(StringToHash(c.parameter), 0, false);
                    if (p != null && p.type == AnimatorControllerParameterType.Trigger)
                        return true;
                }
            return false;
        }

        private int NextState(Runtime r)
        {
            var current = m_Controller.states[r.state];
            bool finished = r.time >= current.length;
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var t in m_Controller.transitions)
                {
                    bool any = RuntimeAnimatorController.IsAny(t.from);
                    if (pass == 0 ? !any : any || t.from != current.name)
                        continue;
                    int target = m_Controller.StateIndex(StringToHash(t.to));
                    bool hasConditions = t.conditions != null && t.conditions.Length > 0;
                    if (target < 0 || (any && target == r.state && !HasTrigger(t)))
                        continue;
                    // Transitions here are instant, and one with no conditions leaves once the
                    // state's length has passed, as if its exit time were 1; Unity gives
                    // transitions a duration and a settable exit time.
                    if (hasConditions ? !ConditionsMet(t) : !finished)
                        continue;
                    if (hasConditions)
                        foreach (var c in t.conditions)
                        {
                            var p = Find(StringToHash(c.parameter), 0, false);
                            if (p != null && p.type == AnimatorControllerParameterType.Trigger)
                                p.b = false;
                        }
                    return target;
                }
            }
            return -1;
        }

        // One Animator update: pending Play, time, events, at most one transition.
        internal void Advance(float deltaTime)
        {
            if (m_Controller == null || m_Controller.states.Length == 0 || !isActiveAndEnabled)
                return;
            var r = R;
            if (r.pending >= 0)
            {
                int index = r.pending;
                r.pending = -1;
                if (!Switch(r, index, r.pendingTime * m_Controller.states[index].length))
                    return;
            }
            else if (r.state < 0)
            {
                if (!Enter(r, DefaultState(), 0f))
                    return;
            }
            else
            {
                float from = r.time;
                r.time += deltaTime;
                if (!FireEvents(r, from, r.time))
                    return;
            }

            int next = NextState(r);
            if (next >= 0)
            {
                float length = m_Controller.states[r.state].length;
                float carry = length > 0f && r.time > length && !m_Controller.states[r.state].loop ? r.time - length : 0f;
                Switch(r, next, carry);
            }
        }

        private bool FireEvents(Runtime r, float from, float to)
        {
            var state = m_Controller.states[r.state];
            if (state.events == null || state.events.Length == 0)
                return true;
            var clipInfo = new AnimatorClipInfo { m_Clip = m_Controller.animationClips[r.state], m_Weight = 1f };
            foreach (var e in state.events)
            {
                // A looping state's event fires in every cycle: once for each of its times in [from, to).
                int times = state.loop && state.length > 0f ? Mathf.CeilToInt((to - e.time) / state.length) - Mathf.CeilToInt((from - e.time) / state.length) : e.time < from || e.time >= to ? 0 : 1;
                for (int n = 0; n < times; n++)
                {
                    e.animatorClipInfo = clipInfo;
                    foreach (var c in GetComponents<MonoBehaviour>())
                    {
                        MethodInfo m = c.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        // A missing receiver is skipped silently; Unity logs an error that the
                        // AnimationEvent has no receiver.
                        if (m == null)
                            continue;
                        var ps = m.GetParameters();
                        m.Invoke(c, ps.Length == 0 ? null : new object[] { ps[0].ParameterType == typeof(AnimationEvent) ? e : ps[0].ParameterType == typeof(string) ? (object)e.stringParameter : ps[0].ParameterType == typeof(int) ? (object)e.intParameter : ps[0].ParameterType == typeof(float) ? (object)e.floatParameter : e.objectReferenceParameter });
                        if (rt != r) return false;
                    }
                }
            }
            return true;
        }

        // After the update, the IK pass: OnAnimatorIK(layerIndex) on the object's scripts.
        private void Update()
        {
            // AnimatePhysics is advanced here in Update by Time.deltaTime, not with the physics
            // step as in Unity.
            Advance((m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_Speed);
            if (m_Controller == null || !isActiveAndEnabled)
                return;
            foreach (var c in GetComponents<MonoBehaviour>())
            {
                // OnAnimatorIK is called every frame here; Unity calls it only for layers with IK
                // Pass enabled.
                MethodInfo m = c.GetType().GetMethod("OnAnimatorIK", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null)
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { 0 });
            }
        }

        // Leaving the active state returns the Animator to its default state and parameter values when it comes back.
        private void OnDisable()
        {
            rt = null;
        }
    }

    internal static class Crc32
    {
        private static uint[] table;

        public static uint Compute(byte[] data, int offset = 0, int count = -1)
        {
            if (table == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                table = t;
            }
            if (count < 0)
                count = data.Length - offset;
            uint crc = ~0u;
            for (int i = offset; i < offset + count; i++)
                crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }
    }
}
