// Stand-in for the Unity engine's NavMeshAgent and NavMeshObstacle: the agent moves straight toward its destination at its speed each frame (no mesh, no avoidance).
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private bool m_UpdatePosition = true;
        [SerializeField] private bool m_UpdateRotation = true;

        [System.NonSerialized] private Vector3 m_Destination;
        [System.NonSerialized] private bool m_HasPath;
        [System.NonSerialized] private bool m_IsStopped;
        [System.NonSerialized] private Vector3 m_Velocity;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public bool updatePosition { get { return m_UpdatePosition; } set { m_UpdatePosition = value; } }
        public bool updateRotation { get { return m_UpdateRotation; } set { m_UpdateRotation = value; } }
        public bool isStopped { get { return m_IsStopped; } set { m_IsStopped = value; } }
        /// <summary>
        /// True whenever the agent is active and enabled, with no mesh check; Unity reports false
        /// for an agent that is not placed on a NavMesh.
        /// </summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        /// <summary>
        /// A value set here is overwritten by the next Update, unlike Unity, where setting velocity
        /// drives the agent manually.
        /// </summary>
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || m_IsStopped || !isActiveAndEnabled)
                    return Vector3.zero;
                Vector3 toTarget = m_Destination - transform.position;
                if (toTarget.magnitude <= 0.0001f)
                    return Vector3.zero;
                return toTarget.normalized * m_Speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
                return false;
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        private void Update()
        {
            Vector3 desired = desiredVelocity;
            m_Velocity = desired;
            if (desired == Vector3.zero || !m_UpdatePosition)
                return;
            Vector3 toTarget = m_Destination - transform.position;
            float step = m_Speed * Time.deltaTime;
            transform.position += toTarget.normalized * Mathf.Min(step, toTarget.magnitude);
            Vector3 flat = new Vector3(desired.x, 0f, desired.z);
            if (m_UpdateRotation && flat != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
