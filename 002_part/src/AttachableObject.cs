/*
 * Parents an object under an actor's attachment point and releases it again, keeping the Rigidbody
 * on its child kinematic while held. Initialize must run first: it caches the child, the child's
 * starting local pose, its Rigidbody and LocalTimeline, then detaches. ApplyAttachedState compares
 * the wanted state with the current one and calls Attach or Detach only when something differs.
 * The string form of Attach resolves the controller and point through the level controller, then
 * hands off to the point form, which reparents. Each LateUpdate, when an off-hand point was
 * chosen, the child is turned so that its off-hand target lines up with that point.
 */
using UnityEngine;

public class AttachableObject : MonoBehaviour {

    protected LevelController lc;
    /// <summary>
    /// Set at the end of Initialize so later calls return at once and keep the first cached pose.
    /// </summary>
    protected bool init;

    [SerializeField] protected Transform child;
    [SerializeField] protected Transform offhandAttachmentTarget;

    /// <summary>
    /// Local pose recorded in Initialize; RestoreChildStartingTransform puts the child back to it.
    /// </summary>
    protected Vector3 childOriginalPosition;
    protected Quaternion childOriginalRotation;

    public bool attached;
    Rigidbody body;
    LocalTimeline time;
    public bool debug;

    public ActorAttachmentController attachmentController { get; protected set; }
    public ActorAttachmentPoint attachmentPoint { get; protected set; }
    public ActorAttachmentPoint offHandAttachmentPoint { get; protected set; }

    public virtual void Initialize(LevelController lc)
    {
        if (init) return;
        this.lc = lc;

        if (child == null)
        {
            // With no serialized child, the first child transform is used.
            child = transform.GetChild(0);
        }
        childOriginalPosition = child.transform.localPosition;
        childOriginalRotation = child.transform.localRotation;
        body = child.GetComponent<Rigidbody>();
        time = child.GetComponent<LocalTimeline>();

        // Detach with physics off leaves the body kinematic, whether or not the timeline is
        // recording, and unparents the child, so every object starts detached and at rest.
        Detach();
        init = true;
    }

    protected virtual void LateUpdate()
    {
        AdjustOffhandPosition();
    }

    public virtual void ApplyAttachedState(bool attached, string attachmentID, int attachmentPointType, bool useTwoHands)
    {
        // Any of three differences triggers a change: the attached flag, the controller name or
        // the point type. For example, holding on controller "A" at the right hand and asking for
        // "A" at the left hand gives differing types, so Attach runs again. The name and type
        // checks are skipped while no controller or point is stored.
        bool apply = attached != this.attached;
        if (attachmentController != null) apply |= attachmentController.name != attachmentID;
        if (attachmentPoint != null) apply |= (int)attachmentPoint.type != attachmentPointType;

        if (apply)
        {
            if (attached)
            {
                Attach(attachmentID, attachmentPointType, useTwoHands);
            }
            else
            {
                Detach();
            }
        }
        else if (debug)
        {
            Debug.Log(name + ": Attachment controller - No change found! Attach state remains " + this.attached + " while desired state is " + attached);
        }
    }

    public virtual void Attach(string attachmentControllerID, int attachmentPointType, bool useTwoHands)
    {
        ActorAttachmentController aac = lc.GetAttachmentController(attachmentControllerID);
        if (aac == null)
        {
            Debug.LogError(name + ": Couldn't find valid controller for " + attachmentControllerID);
            return;
        }

        attachmentController = aac;
        // The integer point type is cast straight to AttachmentPointType before the lookup.
        ActorAttachmentPoint aap = aac.GetAttachmentPoint((AttachmentPointType)attachmentPointType);
        if (aap == null)
        {
            Debug.LogError(name + ": " + aac.name + " doesn't have a valid attachment point for " + (AttachmentPointType)attachmentPointType);
            return;
        }
        Attach(aap, useTwoHands);
    }

    public virtual void Attach(ActorAttachmentPoint attachmentPoint, bool attachOffHand = false)
    {
        // Either way the child goes back under this object, at a zero local pose or at its
        // recorded starting pose.
        if (attachmentPoint != null && attachmentPoint.resetTransformOnAttach)
        {
            ResetChildTransform();
        }
        else
        { //Always reset child to intended position
            RestoreChildStartingTransform();
        }
        // The object itself snaps to the point's origin with no local rotation, so the child's
        // local pose alone decides how it sits in the hand.
        transform.parent = attachmentPoint.transform;
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;

        attached = true;
        this.attachmentPoint = attachmentPoint;

        // A kinematic body follows the parent instead of falling under physics while held.
        if (body)
        {
            body.isKinematic = true;
        }

        // An off-hand point is used only when the object is in the right hand, two hands were
        // asked for and an off-hand target exists. The left-hand point is then taken from the
        // stored controller.
        if (attachmentPoint.type == AttachmentPointType.RightHand & attachOffHand && offhandAttachmentTarget != null)
        {
            offHandAttachmentPoint = attachmentController.GetAttachmentPoint(AttachmentPointType.LeftHand);
        }
        else
        {
            offHandAttachmentPoint = null;
        }

        if (debug) Debug.Log(name + ": Attaching to " + this.attachmentPoint.name);
    }

    /// <summary>
    /// FromToRotation maps the child-to-target direction onto the child-to-off-hand-point direction
    /// and is premultiplied onto the child's world rotation, so the child pivots about its own
    /// position. For example, with the target straight ahead and the point 90 degrees to the left,
    /// the child yaws 90 degrees left.
    /// </summary>
    void AdjustOffhandPosition()
    {
        if (attached && offhandAttachmentTarget && offHandAttachmentPoint)
        {
            Quaternion rot = Quaternion.FromToRotation((offhandAttachmentTarget.position - child.position), (offHandAttachmentPoint.transform.position - child.position));
            child.rotation = rot * child.rotation;
        }
    }

    /// <summary>
    /// The child is moved to the scene root. The body stays kinematic unless physicsEnabled is true
    /// and there is either no timeline or a recording timeline; a timeline that is not recording
    /// keeps the body kinematic in every case.
    /// </summary>
    public virtual void Detach(bool physicsEnabled = false)
    {
        attached = false;
        child.transform.parent = null;
        attachmentPoint = null;
        offHandAttachmentPoint = null;
        if (body)
        {
            if (time)
            {
                if (!time.isRecording)
                {
                    body.isKinematic = true;
                }
                else
                {
                    body.isKinematic = !physicsEnabled;
                }
            }
            else
            {
                body.isKinematic = !physicsEnabled;
            }
        }
        attachmentController = null;

        if (debug) Debug.Log(name + ": Detaching!");
    }

    /// <summary>
    /// Reparents the child under this object before setting the local pose, so the values are
    /// relative to this object again.
    /// </summary>
    public virtual void RestoreChildStartingTransform()
    {
        child.transform.parent = transform;
        child.transform.localPosition = childOriginalPosition;
        child.transform.localRotation = childOriginalRotation;
    }
    /// <summary>
    /// Same as RestoreChildStartingTransform, but to the zero position and identity rotation, used
    /// when the point asks for a reset on attach.
    /// </summary>
    public virtual void ResetChildTransform()
    {
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        if (debug) Debug.Log(name + ": child localposition is now  " + child.transform.localPosition);
    }
}
