// Stand-in for the game-modified SimpleAnimation component: named states with weight and time, layer weights, pause, and the mirrored Animator blend trees.
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
    [System.Serializable]
    public class EditorState
    {
        public string name;
        public float length = 1f;
    }

    [System.Serializable]
    public class EditorBlendTreeChild
    {
        public string name;
        public float threshold;
    }

    [System.Serializable]
    public class EditorBlendTree
    {
        public string name;
        public string parameterX;
        public string parameterY;
        public bool singleParameter;
        public List<EditorBlendTree> childTrees = new List<EditorBlendTree>();
        public List<EditorBlendTreeChild> children = new List<EditorBlendTreeChild>();

        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public class State
    {
        internal float length;

        internal State(string name, float length)
        {
            this.name = name;
            this.length = length > 0f ? length : 1f;
            nameHash = Animator.StringToHash(name);
        }

        public string name { get; private set; }
        public int nameHash { get; private set; }
        public float normalizedTime { get; set; }
        public bool enabled { get; set; }
        public float weight { get; internal set; }
    }

    [SerializeField] protected EditorState[] m_States = new EditorState[0];
    public EditorBlendTree[] m_BlendTrees = new EditorBlendTree[0];
    public bool debug;

    List<State> m_StateList;
    readonly List<float> m_LayerWeights = new List<float> { 1f };
    AnimationMode m_Mode = AnimationMode.Mecanim;

    public bool IsPaused { get; private set; }

    List<State> States
    {
        get
        {
            if (m_StateList == null)
            {
                m_StateList = new List<State>();
                if (m_States != null)
                    foreach (EditorState s in m_States)
                        AddState(s.name, s.length);
                if (m_BlendTrees != null)
                    foreach (EditorBlendTree tree in m_BlendTrees)
                        AddTreeChildren(tree);
            }
            return m_StateList;
        }
    }

    void AddTreeChildren(EditorBlendTree tree)
    {
        foreach (EditorBlendTreeChild child in tree.children)
            AddState(child.name, 1f);
        foreach (EditorBlendTree childTree in tree.childTrees)
            AddTreeChildren(childTree);
    }

    void AddState(string stateName, float length)
    {
        if (FindState(stateName) == null)
            m_StateList.Add(new State(stateName, length));
    }

    State FindState(string stateName)
    {
        foreach (State s in States)
            if (s.name == stateName)
                return s;
        return null;
    }

    public IEnumerable<State> GetStates()
    {
        return States;
    }

    public State GetState(int nameHash)
    {
        foreach (State s in States)
            if (s.nameHash == nameHash)
                return s;
        return null;
    }

    public List<string> GetAnimStateNames()
    {
        List<string> names = new List<string>();
        foreach (State s in States)
            names.Add(s.name);
        return names;
    }

    // The game only blends with fadeTime 0, so the weight is set at once.
    public void Blend(string stateName, float targetWeight, float fadeTime)
    {
        State state = FindState(stateName);
        if (state == null)
            return;
        state.enabled = true;
        state.weight = targetWeight;
    }

    public float GetLayerWeight(int layer)
    {
        return layer < m_LayerWeights.Count ? m_LayerWeights[layer] : 0f;
    }

    public void BlendLayer(int layer, float weight)
    {
        while (m_LayerWeights.Count <= layer)
            m_LayerWeights.Add(0f);
        m_LayerWeights[layer] = weight;
    }

    public void Pause()
    {
        IsPaused = true;
    }

    public void Resume()
    {
        IsPaused = false;
    }

    public void SetAnimMode(AnimationMode mode)
    {
        m_Mode = mode;
    }

    /// <summary>
    /// No clip is played on the object here: Update only raises normalizedTime of enabled states,
    /// never wrapping it at 1 or changing weights, while SimpleAnimation's states animate the
    /// object.
    /// </summary>
    void Update()
    {
        if (IsPaused || m_Mode != AnimationMode.SimpleAnim)
            return;
        foreach (State s in States)
            if (s.enabled)
                s.normalizedTime += Time.deltaTime / s.length;
    }
}
