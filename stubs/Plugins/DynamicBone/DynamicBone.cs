// Stand-in for the DynamicBone plug-in's bone: a spring chain of particles under m_Root, kept out of its colliders; while not recording it shows the (replayed) particle positions instead of simulating.
using System.Collections.Generic;
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
    public class Particle
    {
        public Transform m_Transform;
        public int m_ParentIndex;
        public Vector3 m_Position;
        public Vector3 m_PrevPosition;
        public Vector3 m_InitLocalPosition;
        public Quaternion m_InitLocalRotation;
    }

    /// <summary>
    /// These are fixed for every bone in this stub; the real DynamicBone has per-component
    /// m_Damping and m_Elasticity settings, plus stiffness, inertia, gravity and force, which this
    /// stub lacks.
    /// </summary>
    const float Damping = 0.1f;
    const float Elasticity = 0.1f;

    public Transform m_Root = null;
    public List<DynamicBoneColliderBase> m_Colliders = new List<DynamicBoneColliderBase>();

    // Game addition: set by DynamicBoneRecorderTimeline.
    public bool isRecording = true;

    public List<Particle> m_Particles = new List<Particle>();

    void Start()
    {
        m_Particles.Clear();
        if (m_Root != null)
            AddParticles(m_Root, -1);
    }

    void AddParticles(Transform b, int parentIndex)
    {
        Particle p = new Particle();
        p.m_Transform = b;
        p.m_ParentIndex = parentIndex;
        p.m_Position = p.m_PrevPosition = b.position;
        p.m_InitLocalPosition = b.localPosition;
        p.m_InitLocalRotation = b.localRotation;
        m_Particles.Add(p);
        int index = m_Particles.Count - 1;
        for (int i = 0; i < b.childCount; i++)
            AddParticles(b.GetChild(i), index);
    }

    void LateUpdate()
    {
        for (int i = 1; i < m_Particles.Count; i++)
        {
            m_Particles[i].m_Transform.localPosition = m_Particles[i].m_InitLocalPosition;
            m_Particles[i].m_Transform.localRotation = m_Particles[i].m_InitLocalRotation;
        }
        if (isRecording)
            Simulate();
        ApplyParticlesToTransforms();
    }

    void Simulate()
    {
        for (int i = 0; i < m_Particles.Count; i++)
        {
            Particle p = m_Particles[i];
            if (p.m_ParentIndex < 0)
            {
                p.m_Position = p.m_PrevPosition = p.m_Transform.position;
                continue;
            }
            Particle parent = m_Particles[p.m_ParentIndex];
            Vector3 velocity = p.m_Position - p.m_PrevPosition;
            p.m_PrevPosition = p.m_Position;
            p.m_Position += velocity * (1f - Damping);

            Vector3 restOffset = p.m_Transform.position - parent.m_Transform.position;
            p.m_Position += (parent.m_Position + restOffset - p.m_Position) * Elasticity;

            Vector3 offset = p.m_Position - parent.m_Position;
            if (offset.magnitude > 0f)
                p.m_Position = parent.m_Position + offset.normalized * restOffset.magnitude;

            for (int c = 0; c < m_Colliders.Count; c++)
            {
                if (m_Colliders[c] != null && m_Colliders[c].enabled)
                    m_Colliders[c].Collide(ref p.m_Position, 0f);
            }
        }
    }

    void ApplyParticlesToTransforms()
    {
        for (int i = 1; i < m_Particles.Count; i++)
        {
            Particle p = m_Particles[i];
            Particle parent = m_Particles[p.m_ParentIndex];
            if (parent.m_Transform.childCount == 1)
            {
                Vector3 from = p.m_Transform.position - parent.m_Transform.position;
                Vector3 to = p.m_Position - parent.m_Transform.position;
                parent.m_Transform.rotation = Quaternion.FromToRotation(from, to) * parent.m_Transform.rotation;
            }
            p.m_Transform.position = p.m_Position;
        }
    }
}
