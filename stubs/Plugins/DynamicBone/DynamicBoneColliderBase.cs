// Stand-in for the DynamicBone plug-in's collider base: the shape settings and the Collide step each bone calls.
using UnityEngine;

public abstract class DynamicBoneColliderBase : MonoBehaviour
{
    public enum Direction
    {
        X, Y, Z
    }

    public enum Bound
    {
        Outside,
        Inside
    }

    public Direction m_Direction = Direction.Y;
    public Vector3 m_Center = Vector3.zero;
    public Bound m_Bound = Bound.Outside;

    public abstract void Collide(ref Vector3 particlePosition, float particleRadius);
}
