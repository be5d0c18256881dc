/*
 * Per-object controller. Initialize wires up its LocalTimeline, ScheduleController, renderer,
 * attachment and physics body, and must run before SetLerp, which reads the timeline. SetLerp
 * captures the current local pose and a target pose. Update then eases between them over
 * lerpDuration, but only while the timeline is recording and not paused. ResetLerp and
 * ResetTransform return the object to the pose captured at Initialize. Visibility, attachment and
 * the evidence swap are set through separate calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Chronosight;

public class RecordableObjectController : MonoBehaviour {
    public SimpleAnimation simpleAnimation { get; protected set; }
    public new Rigidbody rigidbody { get; protected set; }
    /// <summary>
    /// Filled from the children during Initialize if it was not assigned.
    /// </summary>
    new public Renderer renderer = null;
    [HideInInspector]
    public LocalTimeline time = null;

    /// <summary>
    /// Captured at Initialize; ResetTransform and ResetLerp go back to these values.
    /// </summary>
    private Vector3 defaultPosition;
    private Vector3 defaultRotation;

    /// <summary>
    /// When set, Update snaps position or rotation to the target instead of easing it.
    /// </summary>
    public bool posInstant;
    public bool rotInstant;

    public Vector3 curPos;
    public Vector3 curRot;
    Quaternion curQuart;
    public Vector3 nextPos;
    public Vector3 nextRot;
    Quaternion nextQuart;
    /// <summary>
    /// Length of the current ease in seconds, from SetLerp. 0 makes Update leave the transform
    /// alone.
    /// </summary>
    public float lerpDuration;
    float lerpTime;

    public ScheduleController scheduleController = null;

    public AttachableObject attachableObject = null;
    public EvidenceController evidenceController = null;

    public bool invisible { get; protected set; } = false;
    
    private bool init;

    public LOS.LOSObjectHider losObjectHider = null;

    /// <summary>
    /// Expects a ScheduleController on the same object, since its Initialize is called without a
    /// null check. The default pose is read after the attachment has been initialized.
    /// </summary>
    public void Initialize(LevelController lc) {
        time = GetComponent<LocalTimeline>();
        scheduleController = GetComponent<ScheduleController>();
        scheduleController.Initialize(null, name, GetComponentInChildren<Animator>(), GetComponentInChildren<AnimSimulator>(), GetComponent<LocalTimeline>(), GetComponent<WaypointController>(), GetComponent<UnityEngine.AI.NavMeshAgent>());
        init = true;
        if (renderer == null) {
            renderer = GetComponentInChildren<Renderer>();
        }

        if (attachableObject == null) {
            attachableObject = GetComponent<AttachableObject>();
        }
        if (attachableObject) {
            attachableObject.Initialize(lc);
        }

        defaultPosition = transform.localPosition;
        defaultRotation = transform.localEulerAngles;

        simpleAnimation = GetComponentInChildren<SimpleAnimation>();
        rigidbody = GetComponentInChildren<Rigidbody>();
    }

    public void ResetTransform() {
        transform.localPosition = defaultPosition;
        transform.localEulerAngles = defaultRotation;
        ResetLerp();
    }

    public void ResetAnims() {
        scheduleController.ResetAnims();
    }

    /// <summary>
    /// The evidence object and this object are shown in turn, never both. Without an evidence
    /// controller nothing changes.
    /// </summary>
    public void SetEvidenceControllerActive(bool active) {
        if (evidenceController) {
            evidenceController.gameObject.SetActive(active);
            gameObject.SetActive(!active);
        }
    }

    public void SetSnapshotDataList(List<SnapshotData> snapshotDataList) {
        time.snapshotDataList = snapshotDataList;
    }

    public bool debug = false;

    /// <summary>
    /// Easing stops when lerping is off, before Initialize, while paused, or outside recording.
    /// </summary>
    protected virtual void Update() {
        if (!doesLerp) {
            return;
        }

        if (!init) {
            return;
        }

        if (time.isPaused) {
            return;
        }
        if (time.isRecording) {
            if (attachableObject && attachableObject.attached) {
                return;
            }
            // A zero duration means no ease has been set, and returning here also avoids dividing
            // by zero below.
            if (lerpDuration == 0) {
                return;
            }
            // A non-kinematic rigidbody is left to the physics engine.
            if (rigidbody != null) {
                if (!rigidbody.isKinematic) {
                    return;
                }
            }
            if (ignoreTransformRecording) {
                return;
            }

            lerpTime += Time.deltaTime;
            // lerpTime 0.5 over a duration of 2 gives 0.25. Vector3.Lerp and Quaternion.Lerp clamp
            // ratios above 1, so the pose holds at the target.
            float interpolationRatio = lerpTime / lerpDuration;
            if (posInstant) {
                if (transform.localPosition != nextPos) {
                    transform.localPosition = nextPos;
                }
            }
            else {
                transform.localPosition = Vector3.Lerp(curPos, nextPos, interpolationRatio);
            }

            if (rotInstant) {
                if (transform.localRotation != nextQuart) {
                    transform.localRotation = nextQuart;
                    return;
                }
            }
            else {
                // Rotation is blended between the quaternions captured in SetLerp, not between the
                // Euler fields.
                transform.localRotation = Quaternion.Lerp(curQuart, nextQuart, interpolationRatio);
            }
        }
    }

    /// <summary>
    /// Zeroing lerpDuration stops Update from moving the transform until the next SetLerp.
    /// </summary>
    public void ResetLerp() {
        lerpDuration = lerpTime = 0f;
        curPos = defaultPosition;
        curRot = defaultRotation;
        posInstant = rotInstant = false;
    }

    public bool ignoreTransformRecording = false;
    public bool doesLerp = true;
    /// <summary>
    /// Ignored while recording if the object is attached, and always when transform recording or
    /// lerping is off. The start pose is the current local transform. The duration is endTime -
    /// startTime; for example, 2.0 to 3.5 gives 1.5 seconds. The target Euler angles become a
    /// quaternion for Update.
    /// </summary>
    public void SetLerp(Vector3 pos, Vector3 rot, bool posInstant, bool rotInstant, float startTime, float endTime) {
        if (time.isRecording) {
            if (attachableObject && attachableObject.attached) {
                return;
            }
        }

        if (ignoreTransformRecording) {
            return;
        }

        if (!doesLerp) {
            return;
        }

        curPos = transform.localPosition;
        curRot = transform.localEulerAngles;
        curQuart = transform.localRotation;

        lerpDuration = endTime - startTime;

        nextPos = pos;
        nextRot = rot;

        this.posInstant = posInstant;
        this.rotInstant = rotInstant;

        nextQuart = Quaternion.Euler(rot.x, rot.y, rot.z);

        lerpTime = 0f;
    }

    /// <summary>
    /// The flag and the LOS hider are always updated. The renderer is switched only when there is
    /// no hider, and the method returns early if the renderer already matches.
    /// </summary>
    public void SetInvisibility(bool invisible) {
        this.invisible = invisible;
        if (losObjectHider) {
            losObjectHider.ForceInvisibility = invisible;
        }

        if (renderer) {
            if (renderer.enabled == !invisible) {
                //do nothing, its already in the right state
                return;
            }
            if (debug) {
                Debug.Log(name + ": Visibility changed. Invisible? " + invisible);
            }
        }

        if (renderer != null) {
            if (losObjectHider == null) {
                if (debug) {
                    Debug.Log(name + ": setting visibility to " + (!invisible));
                }
                renderer.enabled = !invisible;
            }
        }
    }

    /// <summary>
    /// Attaching applies the controller ID, attachment point and two-handed setting; detaching
    /// passes on whether physics is enabled.
    /// </summary>
    public void SetAttachment(ScheduleAttachmentData attachmentData) {
        if (attachableObject) {
            if (attachmentData.attached) {
                attachableObject.ApplyAttachedState(attachmentData.attached, attachmentData.attachmentControllerID, attachmentData.attachmentPointType, attachmentData.useTwoHands);
            }
            else {
                attachableObject.Detach(attachmentData.enablePhysics);
            }
        }
    }
}
