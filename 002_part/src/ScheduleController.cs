/*
 * Drives an actor from authored schedules while its local timeline records: each unpaused frame,
 * Update asks the active schedule for the action group at the timeline's time. It also applies the
 * group's current action to the Animator, waypoints, actor settings and the attached object, then
 * forces a record. Each schedule is paired by list index with a snapshot entry in the timeline's
 * snapshotDataList. Add, duplicate, delete and shift keep that pairing and the schedules'
 * snapshotIndex references in step. Initialize must run first, because Update does nothing until
 * it has and AddNewSchedule uses the timeline it assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations;

public class ScheduleController : MonoBehaviour {

	/// <summary>
	/// Position in this list is the schedule index used by SetIndex, the snapshot list and each
	/// ScheduleData.index.
	/// </summary>
	public List<ScheduleData> scheduleDataList = new List<ScheduleData> ();

	protected bool init;
	protected LevelController lc;

	/// <summary>
	/// The schedule Update and the Activate methods read from; set by AddNewSchedule (to the first
	/// schedule) and SetIndex.
	/// </summary>
	public ScheduleData activeTimelineData;
	public bool useAnimSim; 
	public int scheduleIndex;
	public bool showAlibi;

	public bool isPrimarySchedule;

	protected ScheduleActionGroupData curActionGroup;

	protected LocalTimeline timeline;
	protected WaypointController waypointController;
	protected RecordableObjectController objectController;
	protected Animator animator;
	protected NavMeshAgent agent;
	protected RecordableActor actor;
	protected ActorLocomotionController alc;
	public bool isVisible = true;

	/// <summary>
	/// Index into curActionGroup.actions of the action last applied; -1 means none yet, so the next
	/// matching action is applied even if it is index 0.
	/// </summary>
	int actionIndex;
	AnimSimulator animSim;
	public bool log;

	public ScheduleActionGroupData GetCurActionGroup(){
		return curActionGroup;
	}

	public RecordableActor GetRecordableActor(){
		return actor;
	}

	/// <summary>
	/// Speed of the action currently applied, or 1 when no group is active or actionIndex is out of
	/// range (including the -1 reset state).
	/// </summary>
	public float AnimSpeed{
		get{
			if (curActionGroup != null)
				if(actionIndex >= 0 && actionIndex < curActionGroup.actions.Count)
					return curActionGroup.actions[actionIndex].speed * 1.0f;
			return 1.0f;
		}
	}
		

	/// <summary>
	/// Caches the collaborators and sibling components, then ensures at least one schedule exists
	/// so MainTimeline and activeTimelineData have something to point at.
	/// </summary>
	public void Initialize(LevelController lc, string actorID, Animator animator, AnimSimulator animSim, LocalTimeline timeline, WaypointController waypointController, NavMeshAgent agent){
		this.lc = lc;
		this.animator = animator; this.animSim = animSim;
		this.timeline = timeline;
		this.waypointController = waypointController;
		this.agent = agent;
		actor = GetComponent<RecordableActor> ();
		alc = GetComponent<ActorLocomotionController> ();
		objectController = GetComponent<RecordableObjectController> ();
		init = true;
		actionIndex = -1;


		if (scheduleDataList.Count == 0) {
			AddNewSchedule ();

		}

	}

		
		
	protected virtual void Update(){
		if(!init) {
			if(log)Debug.Log(name + ": didn't init");
			return;
		}
		// A paused timeline freezes schedule playback; action groups only advance while recording.
		if(timeline.isPaused) return;

		if(log)Debug.Log(name + ": logging");

		if(timeline.isRecording){
			if(log)Debug.Log(name + ": is recording!");
			ActivateNextActionGroup(timeline.time);
		}

	}


	/// <summary>
	/// Clears every schedule and creates a fresh one, which also appends another snapshot entry to
	/// the timeline through AddNewSchedule.
	/// </summary>
	public virtual void Reset(){
		scheduleDataList.Clear ();
		AddNewSchedule ();
	}

	public void ResetRecording(){
		timeline.ResetRecording ();
	}

	public void ResetAnims(){
	}





	/// <summary>
	/// Replaces the list and renumbers each schedule's index to its new position.
	/// </summary>
	public void AssignScheduleData (List<ScheduleData> scheduleDataList) {
		this.scheduleDataList = scheduleDataList;
		for (int a = 0; a < scheduleDataList.Count; a++) {
			scheduleDataList [a].index = a;
		}
	}

	public void Restart(){
		if(log)Debug.Log(name + ": <color=red>Restarting schedule!</color>");
		if (actor == null) {
			return;
		}
		// Restarts only when the actor's clock both is recording and allows recording; otherwise
		// the call does nothing.
		if (actor.time.isRecording && actor.time.allowRecording) {
			ActivateStartActionGroup ();
		}

	}

	/// <summary>
	/// Side effect: also replaces curActionGroup with the group found at that time, so later
	/// knowledge lookups read from it.
	/// </summary>
	private string GetDialogueForActionGroup(float time){
		curActionGroup = activeTimelineData.GetNextActionGroupAtTime(time);
		if(log)Debug.Log("Looking for text at " + time);
		if (curActionGroup != null) {
			return curActionGroup.text;
		}
		return "";
	}

	protected List<string> GetKnowledgeIDsForActionGroup(){
		if (curActionGroup == null)
			return null;
		return curActionGroup.knowledgeIDs;
	}
	protected List<string> GetKnowledgeLinksForActionGroup(){
		if (curActionGroup == null)
			return null;
		return curActionGroup.knowledgeLinks;
	}

	public void ActivateStartActionGroup(){

		// Assumes the active schedule's first item is its start group; an empty items list would
		// throw here.
		curActionGroup = activeTimelineData.items [0];
		actionIndex = -1;
		ActivateNextAction (0.0f);
	}
		


	/// <summary>
	/// Used to jump to a time: triggers are not fired, so seeking does not replay one-shot
	/// animations.
	/// </summary>
	public void ActivateActionGroupAtTime(float time){
		curActionGroup = activeTimelineData.GetNextActionGroupAtTime (time);
		actionIndex = -1;
		ActivateNextAction (time, false);
	}

	/// <summary>
	/// Switches group only when the lookup returns a different one, resetting actionIndex so the
	/// new group's first due action applies; otherwise it just checks whether the same group's next
	/// action is due.
	/// </summary>
	public void ActivateNextActionGroup(float time){
		if(log)Debug.Log(name + ": Activating next item at " + time);
		ScheduleActionGroupData nextActionGroup = activeTimelineData.GetNextActionGroupAtTime (time);
		if (nextActionGroup != curActionGroup) {
			curActionGroup = nextActionGroup;
			actionIndex = -1;
			if (curActionGroup != null) {
				if(log)Debug.Log("<color=green>Starting " + curActionGroup.id + "</color>");
			} else {
				if(log) Debug.Log("Current action group is null");
			}
		}else{
			if(log)Debug.Log(name + ": Action group hasn't changed");
		}

		if (curActionGroup != null) {
			ActivateNextAction (time);
		}
	}


	/// <summary>
	/// Applies an action only when the group reports a new non-negative index, so each action is
	/// applied once per activation instead of every frame.
	/// </summary>
	void ActivateNextAction(float time, bool playTriggeredAnims = true) {

		if (curActionGroup == null) return;


		// The group with id "Start" places the actor instantly; every other group makes it walk to
		// its waypoint.
		bool isStartActionGroup = curActionGroup.id == "Start";
		int curIndex = curActionGroup.GetNextActionIndex(time);
		if(curIndex >= 0 && curIndex != actionIndex){
			actionIndex = curIndex;
			Debug.Log(name + ": Applying action at " + curIndex);
			ScheduleActionData actionToActivate = curActionGroup.actions[actionIndex];

			for(int i = 0; i < actionToActivate.animStates.Count; i++){
				ScheduleAnimationData animStateData = actionToActivate.animStates [i];
				animator.CrossFadeInFixedTime(Animator.StringToHash(animStateData.stateName), animStateData.transitionDuration);

			}
			if (waypointController) {
				Debug.Log(name + ": " + actionToActivate.label + " setting waypoint index at " + actionToActivate.waypointIndex);
				// Set before the actor block so GetWaypoint below returns this action's waypoint.
				waypointController.SetWaypointToIndex (actionToActivate.waypointIndex);
			}


			if (actionToActivate.animParameters != null) {
				for (int i = 0; i < actionToActivate.animParameters.Count; i++) {
					switch (actionToActivate.animParameters[i].type) {
					case AnimatorControllerParameterType.Float:
						animator.SetFloat (actionToActivate.animParameters [i].id, actionToActivate.animParameters [i].floatVal);
						break;
					case AnimatorControllerParameterType.Bool:
						animator.SetBool (actionToActivate.animParameters [i].id, actionToActivate.animParameters [i].boolVal);
						break;
					case AnimatorControllerParameterType.Trigger:
						// A trigger fires only if the action marks it (boolVal) and the caller
						// allows triggers.
						if (playTriggeredAnims && actionToActivate.animParameters[i].boolVal)
							animator.SetTrigger (actionToActivate.animParameters [i].id);
						break;
					case AnimatorControllerParameterType.Int:
						animator.SetInteger (actionToActivate.animParameters [i].id, actionToActivate.animParameters [i].intVal);
						break;
					}
				}
			}


			// The authored speed is doubled for locomotion, e.g. speed 1.5 gives a move speed of
			// 3.
			float moveSpeed = actionToActivate.speed * 2.0f;

			if (actor) {

				actor.SetMoveSpeed(moveSpeed);

				// Instant turning uses 9999 as an effectively immediate rate; a zero authored rate
				// is raised to 1 so the actor can still turn.
				actor.turnSpeed = actionToActivate.turnInstant ? 9999.0f : actionToActivate.turnSpeed;
				if (actor.turnSpeed == 0) {
					actor.turnSpeed = 1.0f;
				}

				actor.turnTowardTarget = actionToActivate.turnTowardTarget;
				if (actor.turnTowardTarget) {
					actor.turnTargetPos = actionToActivate.turnPos;
				}

				if (actor.actorFacingController != null) {
					// An infinite lerp rate makes the head look snap to the target.
					float lookLerp = actionToActivate.lookInstant ? float.PositiveInfinity : actionToActivate.lookSpeed;
					if (actionToActivate.lookAtTarget) {
						actor.actorFacingController.SetHeadLookLerp (actionToActivate.lookPos, lookLerp);
					} else {
						actor.actorFacingController.ResetHeadLook();
					}
				}

				if (isStartActionGroup) {
					actor.WarpToWaypoint();
					actor.ForceUpdateLocomotion ();
				} else {
					actor.ForceSetDestination(waypointController.GetWaypoint());
				}

				actor.SetInvisibility (actionToActivate.invisible);

				if (actor.actorFootprintController) {
					actor.actorFootprintController.allowSpawning = actionToActivate.spawnFootprints;
				}
				if (actor.losController) {
					actor.losController.adjustLOS = actionToActivate.adjustLOS;
					actor.losController.SetDistanceBasedVisibilityActive(actionToActivate.losUseDistanceVisibility);
					if (actionToActivate.adjustLOS) {
						actor.losController.SetLOSAdjust (actionToActivate.losInnerDist, actionToActivate.losOuterDist, actionToActivate.losAdjustSpeed);
					} else {
						actor.losController.ResetLOSDist ();
					}
				}



			}

			if (objectController) {
				objectController.SetAttachment (actionToActivate.attachmentData);

				// The object's position and rotation lerp either over the whole action (startTime
				// to endTime) or over lerpDuration from startTime, e.g. start 4 and duration 2 end
				// at 6.
				if (actionToActivate.useActionLengthForLerp) {
					objectController.SetLerp (actionToActivate.position, actionToActivate.rotation, actionToActivate.positionInstant, actionToActivate.rotationInstant, actionToActivate.startTime, actionToActivate.endTime);
		
				} else {
					objectController.SetLerp (actionToActivate.position, actionToActivate.rotation, actionToActivate.positionInstant, actionToActivate.rotationInstant, actionToActivate.startTime, actionToActivate.startTime + actionToActivate.lerpDuration);
		
				}

				objectController.SetInvisibility (actionToActivate.invisible);
			}

			// Records immediately so the changes made above are captured at this time.
			timeline.ForceRecord ();
		}

	}


	/// <summary>
	/// Creates a schedule numbered by the current count, seeded with the actor's name, position and
	/// a start group, and adds a matching snapshot entry to keep both lists parallel.
	/// </summary>
	public virtual void AddNewSchedule(){

		ScheduleData item = new ScheduleData (scheduleDataList.Count);
		item.actorID = name;
		item.startPos = transform.position;
		item.AddStartActionGroupToData ();

		scheduleDataList.Add(item);
		activeTimelineData = MainTimeline;

		timeline.AddNewSnapshotData ();
	}

	public virtual void SetIndex (int index){
		scheduleIndex = index;

		activeTimelineData = scheduleDataList [scheduleIndex];

		// A schedule that reuses a snapshot plays another schedule's recording, e.g. schedule 2
		// with reuseSnapshot and snapshotIndex 0 activates snapshot 0.
		int actualSnapshotIndex = scheduleDataList [scheduleIndex].reuseSnapshot ? scheduleDataList [scheduleIndex].snapshotIndex : scheduleIndex;
		timeline.SetSnapshotDataActive (actualSnapshotIndex);
	}

	public virtual void SetSnapshotIndex (int index, int snapshotIndex){
		scheduleDataList [index].snapshotIndex = snapshotIndex;
	}

	public virtual void SetSnapshotReuse (int index, bool reuse){
		scheduleDataList [index].reuseSnapshot = reuse;
	}
	public virtual void DuplicateScheduleAtIndex(int index){
		if (index < scheduleDataList.Count) {
			ScheduleData item = new ScheduleData (scheduleDataList [index], true);
			item.scheduleID = scheduleDataList [index].scheduleID;
			// Appends " (Copy)" until the ID is unused; since the source ID always exists, the
			// copy gets at least one suffix, e.g. "A (Copy)" or "A (Copy) (Copy)".
			while(ScheduleWithIdExists(item.scheduleID)){
				item.scheduleID = item.scheduleID + " (Copy)";
			}
			item.index = scheduleDataList.Count;
			scheduleDataList.Add (item);

			//Duplicate snapshot data
			SnapshotData snapshotItem = new SnapshotData(timeline.snapshotDataList [index]);
			timeline.snapshotDataList.Add (snapshotItem);
		}
	}

	/// <summary>
	/// Removes the schedule and its paired snapshot, renumbers the schedules, then moves snapshot
	/// references above the removed slot down by one, e.g. a reference to 3 becomes 2 after
	/// deleting index 1.
	/// </summary>
	public virtual void DeleteScheduleAtIndex(int index){
		if (index < scheduleDataList.Count) {
			scheduleDataList.RemoveAt (index);
			timeline.snapshotDataList.RemoveAt (index);
			AssignScheduleData (scheduleDataList);
			for (int i = 0; i < scheduleDataList.Count; i++) {
				if (scheduleDataList [i].snapshotIndex > index) {
					scheduleDataList [i].snapshotIndex--;
				}
			}
		}
	}
	/// <summary>
	/// Blanks the recording the schedule points at (possibly a shared one) without removing the
	/// slot, so no indices shift.
	/// </summary>
	public virtual void DeleteSnapshotAtIndex(int index){
		if (index < scheduleDataList.Count) {
			int snapshotIndex = scheduleDataList [index].SnapshotIndex;
			timeline.snapshotDataList [snapshotIndex] = new SnapshotData ();

			UnityEngine.Debug.Log ("Cleared snapshot for Schedule " + index + "! SnapshotData " + snapshotIndex + " is now blank");
		}
	}




	public bool ScheduleWithIdExists(string id){
		for (int i = 0; i < scheduleDataList.Count; i++) {
			if (scheduleDataList [i].scheduleID == id) {
				return true;
			}
		}

		return false;

	}
	public void SetScheduleID(string id, int scheduleIndex){
		scheduleDataList [scheduleIndex].scheduleID = id;
	}

	public void SetWitnessID(string witnessID, int scheduleIndex){
		scheduleDataList [scheduleIndex].witnessID = witnessID;
	}
	public void SetVisible(bool isVisible){
		this.isVisible = isVisible;
	}

	/// <summary>
	/// Swaps two schedules and their snapshots, renumbers every schedule, and swaps any snapshot
	/// references between the two slots, e.g. a reference to curIndex 1 becomes nextIndex 2 and
	/// vice versa.
	/// </summary>
	public void ShiftScheduleIndex(int curIndex, int nextIndex){
		ScheduleData curData = scheduleDataList [curIndex];
		ScheduleData nextData = scheduleDataList [nextIndex];

		scheduleDataList [nextIndex] = curData;
		scheduleDataList [curIndex] = nextData;

		timeline.ShiftSnapshotIndex (curIndex, nextIndex);

		for (int i = 0; i < scheduleDataList.Count; i++) {
			scheduleDataList [i].index = i;
			if (scheduleDataList [i].snapshotIndex == curIndex) {
				scheduleDataList [i].snapshotIndex = nextIndex;
			} else if (scheduleDataList [i].snapshotIndex == nextIndex) {
				scheduleDataList [i].snapshotIndex = curIndex;
			}
		}
	}

	public void RoundScheduleTime(){
		for (int i = 0; i < scheduleDataList.Count; i++) {
			scheduleDataList [i].RoundTimeToNearestSecond ();
		}
	}

	public bool AccusationAvailable{
		get{
			return true;
		}

	}


	public bool ContradictionsExhausted{
		get{
			//if no final schedule exists, then return false because the scene is incomplete
			if (FinalTimeline == null) {
				return false;
			}
			// Scans the active schedule rather than the final one; any action group that still has
			// contradicting knowledge IDs makes this false.
			for (int i = 0; i < activeTimelineData.items.Count; i++) {
				if (activeTimelineData.items [i].contradictingKnowledgeIDs.Count > 0) {
					return false;
				}
			}

			return true;

		}
	}

	public ScheduleData FinalTimeline{
		get{
			// First schedule flagged as final, or null when none is.
			return scheduleDataList.Find (s => s.isFinalTimeline);
		}
	}


	/// <summary>
	/// Always the first schedule; throws if the list is empty.
	/// </summary>
	public virtual ScheduleData MainTimeline{
		get{
			return scheduleDataList [0];
		}
	}


}
