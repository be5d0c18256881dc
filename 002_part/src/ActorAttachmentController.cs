using UnityEngine;

/// <summary>
/// Gives the actor's attachment points by type; AttachableObject finds it by name through the level.
/// </summary>
public class ActorAttachmentController : MonoBehaviour
{
    /// <summary>
    /// The first point of the type among this object's children, inactive ones included; null when
    /// there is none.
    /// </summary>
    public ActorAttachmentPoint GetAttachmentPoint(AttachmentPointType type)
    {
        ActorAttachmentPoint[] points = GetComponentsInChildren<ActorAttachmentPoint>(true);
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].type == type)
                return points[i];
        }
        return null;
    }
}
