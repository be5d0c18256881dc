/*
 * Keeps a particle's sphere on one side of a plane and draws the plane's normal in the editor when
 * selected. Both methods build the same plane: a normal from one of the transform's axes, passing
 * through m_Center moved into world space.
 */
using UnityEngine;

[AddComponentMenu("Dynamic Bone/Dynamic Bone Plane Collider")]
public class DynamicBonePlaneCollider : DynamicBoneColliderBase
{
    private void OnValidate()
    {
    }

    public override void Collide(ref Vector3 particlePosition, float particleRadius)
    {
        // Stays world up if m_Direction matches none of X, Y or Z.
        Vector3 dir = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X: dir = transform.right; break;
            case Direction.Y: dir = transform.up; break;
            case Direction.Z: dir = transform.forward; break;
        }

        Vector3 center = transform.TransformPoint(m_Center);
        Plane plane = new Plane(dir, center);
        // Signed distance: positive on the side the normal points to.
        float d = plane.GetDistanceToPoint(particlePosition);

        if (m_Bound == Bound.Outside)
        {
            // A particle nearer than its radius (or behind) is moved to particleRadius in front of
            // the plane, so its whole sphere is kept on the side.
            if (d < particleRadius)
                particlePosition -= dir * (d - particleRadius);
        }
        else
        {
            // Mirrors the Outside case: with d = 0.1 and radius 0.2, the particle moves 0.3
            // against the normal and ends at d = -0.2, fully behind the plane.
            if (d > -particleRadius)
                particlePosition -= dir * (d + particleRadius);
        }
    }

    void OnDrawGizmosSelected()
    {
        if (!enabled)
            return;

        if (m_Bound == Bound.Outside)
            Gizmos.color = Color.yellow;
        else
            Gizmos.color = Color.magenta;

        Vector3 dir = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X: dir = transform.right; break;
            case Direction.Y: dir = transform.up; break;
            case Direction.Z: dir = transform.forward; break;
        }
        
        Vector3 c = transform.TransformPoint(m_Center);
        // The segment is one unit long along the normal, starting at the plane's center.
        Gizmos.DrawLine(c, c + dir);
    }
}
