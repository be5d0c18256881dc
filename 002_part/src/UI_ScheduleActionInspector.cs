/*
 * Edits one scheduled action of one entity, writing every field change straight into the held
 * ScheduleActionData. Initialize supplies the refresh callbacks and AssignReferences the
 * LevelController; both must run before AssignData, which looks up the entity and binds all
 * fields. If the entity resolves to a BaseActor, the waypoint, turn, look, line-of-sight and
 * footprint controls are used, and turn and look edits also move markers through the actor's
 * WaypointController; otherwise the free position, rotation, lerp and attachment controls are
 * used. Rows for animation states and animator parameters come from pools of instantiated
 * templates that grow as needed and are reused or hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_ScheduleActionInspector : UI_Collapsable
{
    [SerializeField] private UI_StringPropertyField nameField;
    [SerializeField] private UI_FloatPropertyField startTimeField;
    [SerializeField] private UI_FloatPropertyField endTimeField;
    [SerializeField] private UI_FloatPropertyField speedField;
    [SerializeField] private Dropdown waypointDropdown;
    [SerializeField] private Toggle waypointInstantToggle;

    [SerializeField] private RectTransform animationSection;
    [SerializeField] private RectTransform animationParameterSection;
    [SerializeField] private UI_ScheduleAnimationParameterInspector animationParameterInspectorTemplate;
    [SerializeField] private UI_ScheduleAnimationInspector animationInspectorTemplate;
    [SerializeField] private RectTransform animationParameterInspectorParent;
    [SerializeField] private RectTransform animationInspectorParent;
    [SerializeField] private RectTransform transformInspectorParent;
    [SerializeField] private RectTransform facingInspectorParent;
    [SerializeField] private RectTransform fourTruthInspectorParent;
    [SerializeField] private UI_ScheduleActionAttachmentInspector attachmentInspector;

    [SerializeField] private Toggle positionInstantToggle;
    [SerializeField] private UI_FloatPropertyField positionXField;
    [SerializeField] private UI_FloatPropertyField positionYField;
    [SerializeField] private UI_FloatPropertyField positionZField;

    [SerializeField] private Toggle rotationInstantToggle;
    [SerializeField] private UI_FloatPropertyField rotationXField;
    [SerializeField] private UI_FloatPropertyField rotationYField;
    [SerializeField] private UI_FloatPropertyField rotationZField;

    [SerializeField] private Toggle lerpUseActionLengthToggle;
    [SerializeField] private UI_FloatPropertyField lerpDurationField;

    [SerializeField] private Toggle invisibilityToggle;
    [SerializeField] private Toggle footprintsToggle;

    [SerializeField] private UI_FloatPropertyField turnSpeedField;
    [SerializeField] private Toggle turnToggle;
    [SerializeField] private UI_FloatPropertyField turnPosXField;
    [SerializeField] private UI_FloatPropertyField turnPosYField;
    [SerializeField] private UI_FloatPropertyField turnPosZField;
    [SerializeField] private Toggle turnInstantToggle;

    [SerializeField] private UI_FloatPropertyField lookSpeedField;
    [SerializeField] private Toggle lookToggle;
    [SerializeField] private UI_FloatPropertyField lookPosXField;
    [SerializeField] private UI_FloatPropertyField lookPosYField;
    [SerializeField] private UI_FloatPropertyField lookPosZField;
    [SerializeField] private Toggle lookInstantToggle;


    [SerializeField] private Toggle losAdjustToggle;
    [SerializeField] private UI_FloatPropertyField losInnerDistField;
    [SerializeField] private UI_FloatPropertyField losOuterDistField;
    [SerializeField] private UI_FloatPropertyField losAdjustSpeedField;
    [SerializeField] private Toggle losAdjustInstantToggle;
    [SerializeField] private Toggle losDistanceVisibilityToggle;

    [SerializeField] private Button addAnimationButton;
    [SerializeField] private Button addAnimationParameterButton;

    /// <summary>
    /// Pools of parameter rows: entries are created on demand and never destroyed, so the count
    /// only grows; rows past the current data count are kept but hidden.
    /// </summary>
    private List<UI_ScheduleAnimationParameterInspector> animationPropertyInspectors = new List<UI_ScheduleAnimationParameterInspector>();
    /// <summary>
    /// Pool of animation state rows, managed the same way as the parameter pool.
    /// </summary>
    private List<UI_ScheduleAnimationInspector> animationInspectors = new List<UI_ScheduleAnimationInspector>();


    private string entityID;
    private ScheduleActionData actionData;
    /// <summary>
    /// Called with entityID after label, time or speed edits so the schedule view can redraw that
    /// entity's row.
    /// </summary>
    private UnityAction<string> onRefreshSchedule;
    private UnityAction onRefreshInspector;
    private ScheduleActionGroupData groupData;
    /// <summary>
    /// Needed by AssignData, UpdateCollapseState and both animation refresh methods to resolve
    /// entityID to an actor or object.
    /// </summary>
    private LevelController lc;
    /// <summary>
    /// Taken from the actor in AssignData; the waypoint, turn and look handlers depend on it and do
    /// not null-check it.
    /// </summary>
    private WaypointController waypointController;
    /// <summary>
    /// Position of this action in groupData.actions; the turn and look defaults read the entry at
    /// index - 1, and the controller callbacks compare against it.
    /// </summary>
    private int index = 0;

    /// <summary>
    /// Both callbacks are invoked without null checks, so label, time and speed edits throw if this
    /// has not been called first.
    /// </summary>
    public void Initialize(UnityAction<string> onRefreshSchedule, UnityAction onRefreshInspector)
    {
        this.onRefreshSchedule = onRefreshSchedule;
        this.onRefreshInspector = onRefreshInspector;
    }

    /// <summary>
    /// Must precede AssignData, which calls lc.GetActor right away; UpdateCollapseState does
    /// nothing while lc is null.
    /// </summary>
    public void AssignReferences(LevelController lc)
    {
        this.lc = lc;
    }

    /// <summary>
    /// Rebinds the whole panel to a new action; it can be called again for another action, and the
    /// pooled rows are then reused.
    /// </summary>
    public void AssignData(string id, ScheduleActionGroupData groupData, ScheduleActionData actionData, int index)
    {
        this.entityID = id;
        this.actionData = actionData;
        this.groupData = groupData;
        this.index = index;
        this.nameField.Initialize(actionData.label, OnLabelChanged);
        this.startTimeField.Initialize(actionData.startTime, OnStartTimeChanged);
        // Start and end share the group's window as bounds, e.g. a group from 2 to 8 limits both
        // fields to 2..8; nothing here keeps start at or before end.
        this.startTimeField.AssignMinMax(groupData.startTime, groupData.endTime);
        this.endTimeField.Initialize(actionData.endTime, OnEndTimeChanged);
        this.endTimeField.AssignMinMax(groupData.startTime, groupData.endTime);
        this.speedField.Initialize(actionData.speed, OnSpeedChanged);
        this.speedField.AssignMinMax(0.1f, 10);

        waypointDropdown.ClearOptions();
        List<string> options = new List<string>();
        // A null actor means the entity is not a BaseActor, which switches between the two control
        // sets below; the animation section stays visible for both.
        BaseActor actor = lc.GetActor(id);
        waypointDropdown.gameObject.SetActive(actor != null);
        facingInspectorParent.gameObject.SetActive(actor != null);
        fourTruthInspectorParent.gameObject.SetActive(actor != null);
        animationSection.gameObject.SetActive(true);
        animationParameterSection.gameObject.SetActive(actor != null);
        transformInspectorParent.gameObject.SetActive(actor == null);
        attachmentInspector.gameObject.SetActive(actor == null);

        // Uses UnityEngine.Object's bool conversion, which is false for a destroyed actor as well
        // as for null.
        if (actor)
        {
            // Cached so the later toggle and field handlers can move this actor's markers without
            // another lookup.
            waypointController = actor.waypointController;
            WaypointData waypointData = actor.GetWaypointData();
            // Dropdown options follow the actor's waypoint list order, so the selected option
            // index is used directly as actionData.waypointIndex.
            for (int i = 0; i < waypointData.waypoints.Count; i++)
            {
                options.Add(waypointData.waypoints[i].label);
            }
            waypointDropdown.AddOptions(options);
            waypointDropdown.value = actionData.waypointIndex;
            // The waypoint toggle and the position toggle in the other branch both show and write
            // the same positionInstant field.
            waypointInstantToggle.isOn = actionData.positionInstant;

            turnSpeedField.Initialize(actionData.turnSpeed, TurnSpeedChanged);
            turnSpeedField.AssignMinMax(0.25f, 10f);
            turnToggle.isOn = actionData.turnTowardTarget;
            turnPosXField.Initialize(actionData.turnPos.x, TurnPosXChanged);
            turnPosYField.Initialize(actionData.turnPos.y, TurnPosYChanged);
            turnPosZField.Initialize(actionData.turnPos.z, TurnPosZChanged);
            turnInstantToggle.isOn = actionData.turnInstant;

            // Shows or hides the body turn marker and places it at the stored turn position for
            // this action's waypoint, so the scene matches the data when the panel opens.
            waypointController.SetTurnTargetActive(actionData.turnTowardTarget);
            waypointController.UpdateBodyTurnPosition(actionData.turnPos, actionData.waypointIndex);


            lookSpeedField.Initialize(actionData.lookSpeed, LookSpeedChanged);
            lookSpeedField.AssignMinMax(0.25f, 10f);
            lookToggle.isOn = actionData.lookAtTarget;
            lookPosXField.Initialize(actionData.lookPos.x, LookPosXChanged);
            lookPosYField.Initialize(actionData.lookPos.y, LookPosYChanged);
            lookPosZField.Initialize(actionData.lookPos.z, LookPosZChanged);
            lookInstantToggle.isOn = actionData.lookInstant;

            losAdjustToggle.isOn = actionData.adjustLOS;
            losAdjustInstantToggle.isOn = actionData.losAdjustInstant;
            losInnerDistField.Initialize(actionData.losInnerDist, OnLOSInnerDistChanged);
            losOuterDistField.Initialize(actionData.losOuterDist, OnLOSOuterDistChanged);
            losAdjustSpeedField.Initialize(actionData.losAdjustSpeed, OnLOSAdjustSpeedChanged);
            losDistanceVisibilityToggle.isOn = actionData.losUseDistanceVisibility;

            // The footprints toggle appears only for actors that have a footprint controller, and
            // is hidden for non-actors in the else branch.
            footprintsToggle.gameObject.SetActive(actor.actorFootprintController != null);
            footprintsToggle.isOn = actionData.spawnFootprints;

            waypointController.UpdateHeadLookPosition(actionData.lookPos, actionData.waypointIndex);
        }
        else
        {
            positionInstantToggle.isOn = actionData.positionInstant;
            positionXField.Initialize(actionData.position.x, PositionXChanged);
            positionYField.Initialize(actionData.position.y, PositionYChanged);
            positionZField.Initialize(actionData.position.z, PositionZChanged);

            rotationInstantToggle.isOn = actionData.rotationInstant;
            rotationXField.Initialize(actionData.rotation.x, RotationXChanged);
            rotationYField.Initialize(actionData.rotation.y, RotationYChanged);
            rotationZField.Initialize(actionData.rotation.z, RotationZChanged);

            lerpUseActionLengthToggle.isOn = actionData.useActionLengthForLerp;
            lerpDurationField.Initialize(actionData.lerpDuration, OnLerpDurationChanged);

            // Gets this inspector and the action's attachment data so attachment edits can work
            // from it.
            attachmentInspector.Initialize(lc, this, actionData.attachmentData);

            footprintsToggle.gameObject.SetActive(false);
        }

        invisibilityToggle.isOn = actionData.invisible;
        // Runs for both branches; the parameter refresh returns at once for non-actors, so only
        // animation states are filled then.
        AssignAnimPropertyData();
        AssignAnimationData();
    }

    /// <summary>
    /// Whatever the base call leaves active, each line below can only switch a section off, never
    /// on: it ANDs the entity test with the current activeSelf. For a non-actor entity, for
    /// example, the waypoint dropdown stays hidden even if the base call reactivated it.
    /// </summary>
    protected override void UpdateCollapseState()
    {
        base.UpdateCollapseState();
        if (lc == null)
            return;

        BaseActor actor = lc.GetActor(entityID);
        transformInspectorParent.gameObject.SetActive(actor == null && transformInspectorParent.gameObject.activeSelf);
        waypointDropdown.gameObject.SetActive(actor != null && waypointDropdown.gameObject.activeSelf);
        facingInspectorParent.gameObject.SetActive(actor != null && facingInspectorParent.gameObject.activeSelf);
        fourTruthInspectorParent.gameObject.SetActive(actor != null && fourTruthInspectorParent.gameObject.activeSelf);
        animationParameterSection.gameObject.SetActive(actor != null && animationParameterSection.gameObject.activeSelf);
    }

    /// <summary>
    /// Only stores the index; the turn and look markers are not moved here.
    /// </summary>
    public void AssignWaypoint(int index)
    {
        actionData.waypointIndex = index;
    }

    /// <summary>
    /// Returns if no action has been bound yet; the delete methods have no such guard.
    /// </summary>
    public void AddAnimationParameter() {

        if (actionData == null)
            return;

        actionData.AddAnimParameter();
        AssignAnimPropertyData();
    }

    public void DeleteAnimationParameter(int index)
    {
        actionData.RemoveAnimParameterAtIndex(index);
        AssignAnimPropertyData();
    }

    public void AddAnimation()
    {
        if (actionData == null)
            return;
        actionData.AddAnimState();
        AssignAnimationData();
    }

    public void DeleteAnimation(int index)
    {
        actionData.RemoveAnimStateAtIndex(index);
        AssignAnimationData();
    }

    /// <summary>
    /// Grows the pool to the parameter count, binds and shows one row per parameter, then hides the
    /// surplus. With 3 pooled rows and 5 parameters, 2 rows are instantiated; a later refresh with
    /// 2 parameters rebinds rows 0 and 1 and hides rows 2 to 4.
    /// </summary>
    public void AssignAnimPropertyData()
    {
        BaseActor actor = lc.GetActor(entityID);

        if (actor == null)
            return;

        // The first Animator under the actor is handed to every row; nothing here checks that one
        // exists.
        Animator anim = actor.GetComponentInChildren<Animator>();

        for (int i = animationPropertyInspectors.Count; i < actionData.animParameters.Count; i++)
        {
            UI_ScheduleAnimationParameterInspector inspector = Instantiate(animationParameterInspectorTemplate, animationParameterInspectorParent);
            animationPropertyInspectors.Add(inspector);
        }

        for (int i = 0; i < actionData.animParameters.Count; i++)
        {
            animationPropertyInspectors[i].AssignData(this, anim, actionData.animParameters[i], i);
            animationPropertyInspectors[i].gameObject.SetActive(true);
        }

        for (int i = actionData.animParameters.Count; i < animationPropertyInspectors.Count; i++)
        {
            animationPropertyInspectors[i].gameObject.SetActive(false);
        }


        // Moves the add button after all rows, including newly instantiated ones, so it stays at
        // the bottom of the list.
        addAnimationParameterButton.GetComponent<RectTransform>().SetAsLastSibling();
    }

    /// <summary>
    /// Collects the state names offered to each row: from the AI actor's simpleAnimation if there
    /// is one, else from the recordable object whose GameObject name equals entityID, else an empty
    /// list. It then resizes the row pool the same way as AssignAnimPropertyData.
    /// </summary>
    public void AssignAnimationData()
    {
        List<string> animStateNames = null;
        RecordableActor recordable = lc.GetAIActor(entityID);
        if (recordable)
            animStateNames = recordable.simpleAnimation.GetAnimStateNames();
        else
        {
            // Matches on the GameObject name, so the entity ID must equal the object's name for
            // its states to be found.
            RecordableObjectController recordableObject = lc.GetRecordableObjects().Find(o => o.name == entityID);
            if(recordableObject != null && recordableObject.simpleAnimation != null)
            { 
                animStateNames = recordableObject.simpleAnimation.GetAnimStateNames();
            }
            else
            {
                animStateNames = new List<string>();
            }
        }

        for (int i = animationInspectors.Count; i < actionData.animStates.Count; i++)
        {
            UI_ScheduleAnimationInspector inspector = Instantiate(animationInspectorTemplate, animationInspectorParent);
            animationInspectors.Add(inspector);
        }

        for (int i = 0; i < actionData.animStates.Count; i++)
        {
            animationInspectors[i].AssignData(this, i, actionData.animStates[i], animStateNames);
            animationInspectors[i].gameObject.SetActive(true);
        }

        for (int i = actionData.animStates.Count; i < animationInspectors.Count; i++)
        {
            animationInspectors[i].gameObject.SetActive(false);
        }


        // Keeps the add button below the rows.
        addAnimationButton.GetComponent<RectTransform>().SetAsLastSibling();
    }

    /// <summary>
    /// A label change only needs the schedule redrawn, so the inspector is not refreshed.
    /// </summary>
    public void OnLabelChanged(string l)
    {
        actionData.label = l;
        onRefreshSchedule.Invoke(entityID);
    }

    public void OnStartTimeChanged(float t)
    {
        // Clamps into the group window, e.g. 9 with a group of 2..8 is stored as 8.
        actionData.startTime = Mathf.Clamp(t, groupData.startTime, groupData.endTime);
        Debug.Log("Received "+t+". Trying to clamp it between "+groupData.startTime+" and "+groupData.endTime);
        onRefreshSchedule.Invoke(entityID);
        // Refreshing the inspector shows the clamped value in place of the typed one.
        onRefreshInspector.Invoke();
    }

    public void OnEndTimeChanged(float t)
    {
        actionData.endTime = Mathf.Clamp(t, groupData.startTime, groupData.endTime);
        onRefreshSchedule.Invoke(entityID);
        onRefreshInspector.Invoke();
    }

    public void OnSpeedChanged(float s)
    {
        // The data object applies the speed change itself; schedule and inspector are then both
        // refreshed to show the result.
        actionData.OnSpeedChanged(s);
        onRefreshSchedule.Invoke(entityID);
        onRefreshInspector.Invoke();
    }

    /// <summary>
    /// Position, rotation and lerp edits change only the data, with no refresh or scene update.
    /// </summary>
    public void PositionXChanged(float x)
    {
        actionData.position.x = x;
    }

    public void PositionYChanged(float y)
    {
        actionData.position.y = y;
    }

    public void PositionZChanged(float z)
    {
        actionData.position.z = z;
    }

    public void OnLerpUseActionLengthToggle(bool useActionLength)
    {
        actionData.useActionLengthForLerp = useActionLength;
    }
    public void OnLerpDurationChanged(float duration)
    {
        actionData.lerpDuration = duration;
    }

    /// <summary>
    /// Opens editing of the selected waypoint on the actor's controller, so it needs an actor-bound
    /// panel.
    /// </summary>
    public void OnSetWaypointPressed()
    {
        waypointController.EditWaypoint(actionData.waypointIndex);
    }

    /// <summary>
    /// Writes the same field as OnPositionInstantToggle below.
    /// </summary>
    public void OnWaypointInstantToggle(bool instant)
    {
        actionData.positionInstant = instant;
    }

    public void OnPositionInstantToggle(bool instant)
    {
        actionData.positionInstant = instant;
    }

    public void RotationXChanged(float x)
    {
        actionData.rotation.x = x;
    }

    public void RotationYChanged(float y)
    {
        actionData.rotation.y = y;
    }

    public void RotationZChanged(float z)
    {
        actionData.rotation.z = z;
    }

    public void OnRotationInstantToggle(bool instant)
    {
        actionData.rotationInstant = instant;
    }

    /// <summary>
    /// The parameter is stored as is: toggle on means the action is invisible.
    /// </summary>
    public void OnVisibleToggle(bool invisible)
    {
        actionData.invisible = invisible;
    }

    public void OnFootprintsToggle(bool spawn)
    {
        actionData.spawnFootprints = spawn;
    }

    /// <summary>
    /// Turning on registers SetTurnPos as the controller's body turn callback and sets the
    /// controller's index, so dragging the marker writes into this action. If turnPos is exactly
    /// zero when turned on, a default is chosen: the previous action's turnPos if it also turns
    /// toward a target, else the waypoint point plus the actor's forward with y set to 2. Waypoint
    /// (4,0,6) with forward (0,0,1) gives (4,2,7).
    /// </summary>
    public void OnTurnPosToggle(bool isOn)
    {
        actionData.turnTowardTarget = isOn;
        if (isOn)
        {
            waypointController.bodyTurnCallback = SetTurnPos;
            waypointController.SetIndex(index);
        }

        Vector3 desiredPos;
        if (actionData.turnTowardTarget && actionData.turnPos == Vector3.zero) {
            Vector3 posHeuristic = Vector3.zero;
            if (index > 0 && groupData.actions[index-1].turnTowardTarget) {
                posHeuristic = groupData.actions[index-1].turnPos;
            } else {
                posHeuristic = waypointController.waypointData.waypoints[actionData.waypointIndex].point + lc.GetActor(entityID).transform.forward;
                posHeuristic.y = 2;
            }
            desiredPos = posHeuristic;
        } else
            desiredPos = actionData.turnPos;
        // The stored value and the three fields are rewritten even when the position is unchanged,
        // so turning off keeps the old turnPos.
        actionData.turnPos = desiredPos;
        turnPosXField.AssignValue(desiredPos.x);
        turnPosYField.AssignValue(desiredPos.y);
        turnPosZField.AssignValue(desiredPos.z);
        waypointController.SetTurnTargetActive(actionData.turnTowardTarget);
        waypointController.UpdateBodyTurnPosition(desiredPos, actionData.waypointIndex);
    }

    public void TurnSpeedChanged(float speed)
    {
        actionData.turnSpeed = speed;
    }

    /// <summary>
    /// Each component edit moves the body turn marker right away.
    /// </summary>
    public void TurnPosXChanged(float x)
    {
        actionData.turnPos.x = x;
        waypointController.UpdateBodyTurnPosition(actionData.turnPos, actionData.waypointIndex);
    }

    public void TurnPosYChanged(float y)
    {
        actionData.turnPos.y = y;
        waypointController.UpdateBodyTurnPosition(actionData.turnPos, actionData.waypointIndex);
    }

    public void TurnPosZChanged(float z)
    {
        actionData.turnPos.z = z;
        waypointController.UpdateBodyTurnPosition(actionData.turnPos, actionData.waypointIndex);
    }

    public void OnTurnPosInstantToggle(bool toggle)
    {
        actionData.turnInstant = toggle;
    }

    /// <summary>
    /// Callback from the waypoint controller; calls tagged with another action index are ignored.
    /// It updates the data, the fields and then the marker.
    /// </summary>
    void SetTurnPos(Vector3 pos, int index)
    {
        if (this.index != index)
            return;
        actionData.turnPos = pos;
        turnPosXField.AssignValue(actionData.turnPos.x);
        turnPosYField.AssignValue(actionData.turnPos.y);
        turnPosZField.AssignValue(actionData.turnPos.z);
        waypointController.UpdateBodyTurnPosition(actionData.turnPos, actionData.waypointIndex);
    }

    public void LookSpeedChanged(float speed)
    {
        actionData.lookSpeed = speed;
    }

    /// <summary>
    /// Same default logic as OnTurnPosToggle, but here the look marker's visibility is set before
    /// the position is computed.
    /// </summary>
    public void OnLookPosToggle(bool isOn)
    {
        actionData.lookAtTarget = isOn;
        if (isOn)
        {
            waypointController.headLookCallback = SetLookPos;
            waypointController.SetIndex(index);
        }
        waypointController.SetLookTargetActive(isOn);


        Vector3 desiredPos;
        if (actionData.lookAtTarget && actionData.lookPos == Vector3.zero) {
            Vector3 posHeuristic = Vector3.zero;
            if (index > 0 && groupData.actions[index-1].lookAtTarget) {
                posHeuristic = groupData.actions[index-1].lookPos;
            } else {
                posHeuristic = waypointController.waypointData.waypoints[actionData.waypointIndex].point + lc.GetActor(entityID).transform.forward;
                posHeuristic.y = 2;
            }
            desiredPos = posHeuristic;
        } else
            desiredPos = actionData.lookPos;
        actionData.lookPos = desiredPos;
        lookPosXField.AssignValue(desiredPos.x);
        lookPosYField.AssignValue(desiredPos.y);
        lookPosZField.AssignValue(desiredPos.z);
        waypointController.UpdateHeadLookPosition(desiredPos, actionData.waypointIndex);
    }

    public void LookPosXChanged(float x)
    {
        actionData.lookPos.x = x;
        waypointController.UpdateHeadLookPosition(actionData.lookPos, actionData.waypointIndex);
    }

    public void LookPosYChanged(float y)
    {
        actionData.lookPos.y = y;
        waypointController.UpdateHeadLookPosition(actionData.lookPos, actionData.waypointIndex);
    }

    public void LookPosZChanged(float z)
    {
        actionData.lookPos.z = z;
        waypointController.UpdateHeadLookPosition(actionData.lookPos, actionData.waypointIndex);
    }

    public void OnLookPosInstantToggle(bool toggle)
    {
        actionData.lookInstant = toggle;
    }

    /// <summary>
    /// Unlike SetTurnPos, this writes the data and fields but does not call UpdateHeadLookPosition.
    /// </summary>
    void SetLookPos(Vector3 pos, int index)
    {
        if (this.index != index)
            return;
        lookPosXField.AssignValue(pos.x);
        lookPosYField.AssignValue(pos.y);
        lookPosZField.AssignValue(pos.z);
        actionData.lookPos = pos;
    }

    /// <summary>
    /// Line-of-sight values are stored without range checks, and inner is not kept below outer.
    /// </summary>
    public void OnLOSAdjustToggle(bool toggle)
    {
        actionData.adjustLOS = toggle;
    }

    public void OnLOSInnerDistChanged(float x)
    {
        actionData.losInnerDist= x;
    }

    public void OnLOSOuterDistChanged(float x)
    {
        actionData.losOuterDist = x;
    }

    public void OnLOSAdjustSpeedChanged(float x)
    {
        actionData.losAdjustSpeed = x;
    }

    public void OnLOSInstantToggle(bool toggle)
    {
        actionData.losAdjustInstant = toggle;
    }

    public void OnLOSDistanceVisibilityToggle(bool toggle)
    {
        actionData.losUseDistanceVisibility = toggle;
    }

}
