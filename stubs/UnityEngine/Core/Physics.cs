// Stand-in for the Unity engine's physics types: no simulation; Physics.Raycast answers against the world bounds of the enabled colliders on active objects.
namespace UnityEngine
{
    public class Physics
    {
        public static bool autoSyncTransforms { get; set; }

        // The nearest enabled collider whose world bounds the ray enters within maxDistance. As in the engine, a
        // collider that holds the ray's origin is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            // No layer mask is taken, so colliders on every layer can be hit, unlike Unity's
            // default mask, which skips the Ignore Raycast layer.
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider col in Object.FindObjectsOfType<Collider>())
            {
                if (!col.enabled)
                    continue;
                float distance;
                if (!col.IntersectWorldBounds(ray, out distance) || distance > maxDistance || (found && distance >= hitInfo.distance))
                    continue;
                hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = col };
                found = true;
            }
            return found;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // The collider's box in its own space; a plain collider is a unit cube.
        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.one;
        }

        // Slab test of the ray against the axis-aligned box around the local box's corners in world space.
        internal bool IntersectWorldBounds(Ray ray, out float distance)
        {
            Vector3 center, size;
            GetLocalBox(out center, out size);
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(center + new Vector3(
                    ((i & 1) == 0 ? -0.5f : 0.5f) * size.x, ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, ((i & 4) == 0 ? -0.5f : 0.5f) * size.z));
                min = new Vector3(Mathf.Min(min.x, corner.x), Mathf.Min(min.y, corner.y), Mathf.Min(min.z, corner.z));
                max = new Vector3(Mathf.Max(max.x, corner.x), Mathf.Max(max.y, corner.y), Mathf.Max(max.z, corner.z));
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0f;
            if (!Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref near, ref far)
                || !Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref near, ref far)
                || !Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref near, ref far)
                || near < 0f)
                return false;
            distance = near;
            return true;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// A rotated box is tested as the axis-aligned box around it, so rays can hit space that
        /// Unity's oriented box leaves empty: a unit box turned 45 degrees about y spans about 1.41
        /// along x and z here.
        /// </summary>
        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = this.size;
        }
    }

    // The engine's default radius of 0.5: a unit box around the centre.
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        /// <summary>
        /// The sphere is tested as the cube around it, so a ray that passes near a corner hits here
        /// but misses the sphere in Unity, and there is no radius to set.
        /// </summary>
        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = Vector3.one;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        /// <summary>
        /// The body is empty, so the rigidbody never moves, where Unity pushes a non-kinematic
        /// rigidbody away from the explosion position.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f) { }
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
