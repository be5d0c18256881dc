// Stand-in for the Unity engine's ParticleSystem: play/pause/stop state, time moved by Simulate, main module settings and a kept particle array; nothing is emitted or drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_UseAutoRandomSeed = true;
        [SerializeField] private uint m_RandomSeed;
        [SerializeField] private bool m_EmissionEnabled = true;

        private enum State { Stopped, Playing, Paused }

        [System.NonSerialized] private State m_State = State.Stopped;
        [System.NonSerialized] private float m_Time;
        [System.NonSerialized] private Particle[] m_Particles = new Particle[0];

        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return m_State == State.Playing; } }
        public bool isPaused { get { return m_State == State.Paused; } }
        public bool isStopped { get { return m_State == State.Stopped; } }
        public bool isEmitting { get { return m_State == State.Playing && m_EmissionEnabled; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }
        public bool useAutoRandomSeed { get { return m_UseAutoRandomSeed; } set { m_UseAutoRandomSeed = value; } }
        public int particleCount { get { return m_Particles.Length; } }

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

        public void Stop(bool withChildren = true)
        {
            m_State = State.Stopped;
            m_Time = 0f;
            foreach (var child in Children(withChildren)) child.Stop(false);
        }

        public void Clear(bool withChildren = true)
        {
            m_Particles = new Particle[0];
            foreach (var child in Children(withChildren)) child.Clear(false);
        }

        // Leaves the system paused at the simulated time, as the engine does.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            if (restart)
            {
                m_Time = 0f;
                m_Particles = new Particle[0];
            }
            m_Time += t;
            if (m_Loop && m_Duration > 0f)
                m_Time %= m_Duration;
            else
                m_Time = Mathf.Min(m_Time, m_Duration);
            m_State = State.Paused;
            foreach (var child in Children(withChildren)) child.Simulate(t, false, restart, fixedTimeStep);
        }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, m_Particles.Length);
            System.Array.Copy(m_Particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[System.Math.Max(0, System.Math.Min(size, particles.Length))];
            System.Array.Copy(particles, m_Particles, m_Particles.Length);
        }

        public void SetParticles(Particle[] particles)
        {
            SetParticles(particles, particles.Length);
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
