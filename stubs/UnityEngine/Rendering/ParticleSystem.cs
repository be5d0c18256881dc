// Stand-in for the Unity engine's ParticleSystem: play/pause/stop state, time moved by Simulate and main module settings; nothing is emitted or drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private bool m_UseAutoRandomSeed = true;

        private enum State { Stopped, Playing, Paused }

        [System.NonSerialized] private State m_State = State.Stopped;
        [System.NonSerialized] private float m_Time;

        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
        }

        public struct Particle
        {
        }

        public MainModule main { get { return new MainModule(this); } }

        public bool isPaused { get { return m_State == State.Paused; } }
        public bool isStopped { get { return m_State == State.Stopped; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get { return m_UseAutoRandomSeed; } set { m_UseAutoRandomSeed = value; } }

        public void Play(bool withChildren = true)
        {
            m_State = State.Playing;
            foreach (var child in Children(withChildren)) child.Play(false);
        }

        public void Pause(bool withChildren = true)
        {
            if (m_State == State.Playing)
                m_State = State.Paused;
            foreach (var child in Children(withChildren)) child.Pause(false);
        }

        /// <summary>
        /// This stub stops at once and resets time; Unity's default Stop only halts emission, and
        /// isStopped turns true only after the live particles die.
        /// </summary>
        public void Stop(bool withChildren = true)
        {
            m_State = State.Stopped;
            m_Time = 0f;
            foreach (var child in Children(withChildren)) child.Stop(false);
        }

        // No particles are kept, so there is nothing to clear.
        public void Clear(bool withChildren = true)
        {
        }

        // Leaves the system paused at the simulated time, as the engine does.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            if (restart)
                m_Time = 0f;
            m_Time += t;
            if (m_Loop && m_Duration > 0f)
                m_Time %= m_Duration;
            else
                m_Time = Mathf.Min(m_Time, m_Duration);
            m_State = State.Paused;
            foreach (var child in Children(withChildren)) child.Simulate(t, false, restart, fixedTimeStep);
        }

        private ParticleSystem[] Children(bool withChildren)
        {
            if (!withChildren)
                return new ParticleSystem[0];
            var all = GetComponentsInChildren<ParticleSystem>(true);
            var list = new System.Collections.Generic.List<ParticleSystem>();
            foreach (var ps in all)
                if (ps != this)
                    list.Add(ps);
            return list.ToArray();
        }
    }
}
