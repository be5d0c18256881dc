/*
 * Takes over the main camera while the sibling TimelineBasedComponent reports WithinDuration. The
 * CameraMovementController is switched to Scripted and its transform is placed at
 * targetCamTransform plus the current shake offset. The camera pans in from a start position over
 * timeToTarget after startTime, and back toward the tracking position over timeToTarget before
 * endTime. Outside the duration the camera is returned to Tracking mode. This runs in LateUpdate,
 * after every Update.
 */
using UnityEngine;

[RequireComponent(typeof(TimelineBasedComponent))]
public class TimelineBasedCameraController : MonoBehaviour
{
    public Transform targetCamTransform;
    public float timeToTarget = 1f;
    [SerializeField]
    bool panOnStart = true;
    [SerializeField]
    bool panOnEnd = true;
    [SerializeField]
    Transform customStartTransform;

    TimelineBasedComponent tbc;
    CameraMovementController cmc;

    void Start()
    {
        tbc = GetComponent<TimelineBasedComponent>();

        // If the main camera has no CameraMovementController, cmc stays null and LateUpdate does
        // nothing.
        cmc = Camera.main.GetComponent<CameraMovementController>();
    }

    void LateUpdate()
    {
        if (cmc == null)
        {
            // no point in doing anything if we cannot find a CameraMovementController.
            return;
        }

        if (GameManager.Mode == GameMode.Editing)
        {
            // during editig, game systems are disabled so make sure to stop this function from fighting with the editor.
            return;
        }

        if (tbc.WithinDuration)
        {
            cmc.SetCameraMode(CameraMode.Scripted);

            var newPos = new Vector3();
            // Adding the shake offset keeps camera shake visible while the camera is scripted.
            var endPos = targetCamTransform.position + cmc.shakePositionOffset;
            // For example, with start 5 and timeToTarget 1, at CurTime 5.5 the camera is halfway
            // from the start position to endPos.
            if (panOnStart && tbc.CurTime <= tbc.startTime + timeToTarget)
            {
                // customStartTransform, when set, replaces the tracking position as the point the
                // pan starts from.
                if (customStartTransform)
                {
                    newPos.x = tbc.GetRelativeFloatValue(customStartTransform.position.x, endPos.x, tbc.startTime, tbc.startTime + timeToTarget, tbc.CurTime);
                    newPos.y = tbc.GetRelativeFloatValue(customStartTransform.position.y, endPos.y, tbc.startTime, tbc.startTime + timeToTarget, tbc.CurTime);
                    newPos.z = tbc.GetRelativeFloatValue(customStartTransform.position.z, endPos.z, tbc.startTime, tbc.startTime + timeToTarget, tbc.CurTime);
                }
                else
                {
                    newPos.x = tbc.GetRelativeFloatValue(cmc.camTrackingPos.x, endPos.x, tbc.startTime, tbc.startTime + timeToTarget, tbc.CurTime);
                    newPos.y = tbc.GetRelativeFloatValue(cmc.camTrackingPos.y, endPos.y, tbc.startTime, tbc.startTime + timeToTarget, tbc.CurTime);
                    newPos.z = tbc.GetRelativeFloatValue(cmc.camTrackingPos.z, endPos.z, tbc.startTime, tbc.startTime + timeToTarget, tbc.CurTime);
                }
            }
            else if (panOnEnd && tbc.CurTime >= tbc.endTime - timeToTarget)
            {
                // The tracking position is read every frame, so the pan out follows it if it
                // moves.
                newPos.x = tbc.GetRelativeFloatValue(endPos.x, cmc.camTrackingPos.x, tbc.endTime - timeToTarget, tbc.endTime, tbc.CurTime);
                newPos.y = tbc.GetRelativeFloatValue(endPos.y, cmc.camTrackingPos.y, tbc.endTime - timeToTarget, tbc.endTime, tbc.CurTime);
                newPos.z = tbc.GetRelativeFloatValue(endPos.z, cmc.camTrackingPos.z, tbc.endTime - timeToTarget, tbc.endTime, tbc.CurTime);
            }
            else
            {
                newPos = endPos;
            }
            cmc.transform.position = newPos;
        }
        else
        {
            // Tracking mode is set on every frame outside the duration, including frames where no
            // timeline action matches.
            cmc.SetCameraMode(CameraMode.Tracking);
        }
    }
}
