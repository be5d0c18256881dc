// Stand-in for the Unity engine's Plane: a plane by unit normal and distance, with signed point distance.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            Vector3 n = inNormal.normalized;
            normal = n;
            distance = -Vector3.Dot(n, inPoint);
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(normal, point) + distance;
        }
    }
}
