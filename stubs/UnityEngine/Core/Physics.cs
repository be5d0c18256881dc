// Stand-in for the Unity engine's physics types: inert (no simulation), holding their values.
namespace UnityEngine
{
    public class Physics
    {
        public static bool autoSyncTransforms { get; set; }
    }

    // Nothing casts rays here, so a hit has no collider and no transform.
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Transform transform { get { return null; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }
}
