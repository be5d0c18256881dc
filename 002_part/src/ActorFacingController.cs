using UnityEngine;

/// <summary>
/// Turns the actor's head toward a look target set by its schedule, and toward the player while the
/// player talks to this actor. The head is worked out only while the schedule is being recorded, or
/// for the player in gameplay; during replay ActorFacingRecorderTimeline applies the recorded
/// rotation. Otherwise the head is left to the animation.
/// </summary>
public class ActorFacingController : MonoBehaviour
{
    public Transform headTransform;
    [SerializeField] float playerLookLerp = 4.0f;

    PlayerActor pa;
    LocalTimeline time;
    InterrogationController ic;
    RecordingController rc;
    RecordableActor actor;

    bool init;
    Quaternion restRotation;
    Quaternion headRotation;

    // True from a look target until the head is back at rest.
    bool driving;
    bool lookAtTarget;
    Vector3 lookTarget;
    float lookLerp = float.PositiveInfinity;

    public void Initialize(PlayerActor pa, LocalTimeline time, InterrogationController ic, RecordingController rc)
    {
        this.pa = pa;
        this.time = time;
        this.ic = ic;
        this.rc = rc;
        actor = GetComponentInParent<RecordableActor>();

        // The pose the head returns to when no target is set.
        if (!init)
            restRotation = headTransform.localRotation;
        headRotation = headTransform.localRotation;
        init = true;
    }

    /// <summary>
    /// lerp is the turn rate per second; infinity snaps the head on the next update.
    /// </summary>
    public void SetHeadLookLerp(Vector3 target, float lerp)
    {
        driving = lookAtTarget = true;
        lookTarget = target;
        lookLerp = lerp;
    }

    /// <summary>
    /// Turns back to the rest pose at the last rate given.
    /// </summary>
    public void ResetHeadLook()
    {
        lookAtTarget = false;
    }

    public void ApplyHeadRotation(Quaternion rotation)
    {
        headRotation = rotation;
        headTransform.localRotation = rotation;
    }

    void LateUpdate()
    {
        if (!init) return;

        bool facePlayer = GameManager.Mode == GameMode.Gameplay && pa != null && pa.gameObject.activeInHierarchy
            && ic != null && actor != null && ic.dialogueActor == actor && !ic.TestimonyActive;
        bool live = rc != null && rc.GetMode() == TimelineState.Recording && (time == null || !time.isPaused);
        if (!facePlayer && !(live && driving))
        {
            // Kept up to date, so a new look starts from the pose the head has.
            headRotation = headTransform.localRotation;
            return;
        }

        Quaternion target = restRotation;
        float rate = lookLerp;
        if (facePlayer)
        {
            target = LocalLookRotation(pa.head != null ? pa.head.position : pa.transform.position);
            rate = playerLookLerp;
        }
        else if (lookAtTarget)
        {
            target = LocalLookRotation(lookTarget);
        }

        headRotation = float.IsPositiveInfinity(rate) ? target : Quaternion.Lerp(headRotation, target, rate * Time.deltaTime);
        // Set after the animation, every frame, so the animated pose does not replace it.
        headTransform.localRotation = headRotation;

        if (!facePlayer && !lookAtTarget && Quaternion.Angle(headRotation, restRotation) < 0.5f)
            driving = false;
    }

    Quaternion LocalLookRotation(Vector3 worldTarget)
    {
        Vector3 direction = worldTarget - headTransform.position;
        if (direction == Vector3.zero) return headRotation;

        Quaternion world = Quaternion.LookRotation(direction);
        return headTransform.parent != null ? Quaternion.Inverse(headTransform.parent.rotation) * world : world;
    }
}
