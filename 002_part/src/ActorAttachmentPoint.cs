using UnityEngine;

/// <summary>
/// A place on an actor (a hand, for example) that props attach to.
/// </summary>
public class ActorAttachmentPoint : MonoBehaviour
{
    public AttachmentPointType type;
    /// <summary>
    /// Zeroes the prop's child on attach instead of restoring its starting pose.
    /// </summary>
    public bool resetTransformOnAttach;
}
