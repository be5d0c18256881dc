/*
 * Manages an actor's alibi timeline: a working ScheduleData built from schedule 0 or from the
 * final testimony, which MainTimeline returns in place of the base timeline. During playback
 * UpdateDialogue finds the action group for the current time and activates it through callbacks
 * passed to Initialize, or hands the activation to interruptTestimony to run later. MergeSchedule
 * splices groups from another schedule into the alibi over a widened time window and merges the
 * matching snapshots. UpdateVerificationStates then marks alibi groups as corroborated or not
 * against other actors' schedules.
 */
using ValteVex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ActorScheduleController : ScheduleController
{
    /// <summary>
    /// SetFinalTimelineActive hands this to the actor, and its elements choose which schedule
    /// becomes the alibi.
    /// </summary>
    public TestimonyData finalTestimonyData;
    /// <summary>
    /// These callbacks are set only by Initialize, and UpdateDialogue returns early while
    /// updateDialogueForTestimony is null. ActivateCurActionGroup calls the first four;
    /// interruptTestimony receives an activation to invoke later.
    /// </summary>
    private UnityEngine.Events.UnityAction<List<string>, List<string>, bool, bool> updateKnowledge;
    private UnityEngine.Events.UnityAction<string, string, bool> updateDialogueForTestimony;
    private UnityEngine.Events.UnityAction<string, string, bool> updateScheduleUINotification;
    private UnityEngine.Events.UnityAction<string, int, string, int> updateScheduleActionSelection;
    private UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> interruptTestimony;

    /// <summary>
    /// Returns the alibi copy once one exists, otherwise the base schedule.
    /// </summary>
    public override ScheduleData MainTimeline
    {
        get
        {
            if(activeTimelineData != null) {
                return activeTimelineData;
            }
            else {
                return base.MainTimeline;
            }
        }
    }
    
    /// <summary>
    /// True while any alibi group still has isNew set. MergeSchedule sets the flag and
    /// ActivateCurActionGroup clears it. This is false when no alibi exists.
    /// </summary>
    public bool TestimonyUpdated
    {
        get
        {
            if(activeTimelineData != null) {
                return activeTimelineData.items.Find((i) => i.isNew == true) != null;
            } else {
                return false;
            }
        }
    }
    

    /// <summary>
    /// Entry 0 is the default waypoint set used by UseDefaultWaypoints; AddNewSchedule appends one
    /// set per new schedule.
    /// </summary>
    public List<WaypointData> waypointsList = new List<WaypointData>();

    public int finalAlibiIndex = 1;

    private SettingsController sc;

    /// <summary>
    /// Every AI actor in the level, this one included, copied to an array when Initialize runs, so
    /// actors added later are not seen.
    /// </summary>
    RecordableActor[] actors;

    /// <summary>
    /// Scratch fields: UpdateVerificationStates uses td and element, and UpdateDialogue uses
    /// nextActionGroup.
    /// </summary>
    TestimonyData td;
    TestimonyDataElement element;
    ScheduleActionGroupData nextActionGroup;


    /// <summary>
    /// The base Initialize runs first, then the settings, callbacks and actor list are stored.
    /// </summary>
    public void Initialize(LevelController lc, SettingsController sc, string actorID, Animator animator, AnimSimulator animSim, LocalTimeline timeline, WaypointController waypointController, NavMeshAgent agent, UnityEngine.Events.UnityAction<List<string>, List<string>, bool, bool> updateKnowledge, UnityEngine.Events.UnityAction<string, string, bool> updateDialogueForTestimony, UnityEngine.Events.UnityAction<string, string, bool> updateScheduleUINotification, UnityEngine.Events.UnityAction<string, int, string, int> updateScheduleActionSelection, UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> interruptTestimony)
    {
        Initialize(lc, actorID, animator, animSim, timeline, waypointController, agent);
        
        this.interruptTestimony = interruptTestimony;

        this.sc = sc;

        this.updateKnowledge = updateKnowledge;
        this.updateDialogueForTestimony = updateDialogueForTestimony;
        this.updateScheduleUINotification = updateScheduleUINotification;
        this.updateScheduleActionSelection = updateScheduleActionSelection;

        actors = lc.GetAIActors().ToArray();
    }

    /// <summary>
    /// Matches by id against the alibi, so activeTimelineData must already exist.
    /// </summary>
    public bool IsAlibiFound(string actionGroupID)
    {
        for(int i = 0; i < activeTimelineData.items.Count; i++)
        {
            if(activeTimelineData.items[i].id == actionGroupID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every group except "Start" must have isNew cleared. An empty alibi returns true.
    /// </summary>
    public bool AllAlibiSeen()
    {
        for(int i = 0; i < activeTimelineData.items.Count; i++)
        {
            if (activeTimelineData.items[i].id == "Start")
            {
                continue;
            }
            if (activeTimelineData.items[i].isNew)
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// The new waypoint set is seeded with the first two default waypoints only when the default
    /// set has more than two. With 5 waypoints it copies 0 and 1; with exactly 2 the new set is
    /// empty.
    /// </summary>
    public override void AddNewSchedule()
    {
        base.AddNewSchedule();

        WaypointData w = new WaypointData();
        if (waypointsList.Count > 0 && waypointsList[0].waypoints.Count > 2)
        {
            w.waypoints.AddRange(waypointsList[0].waypoints.GetRange(0, 2));
        }
        waypointsList.Add(w);
    }

    /// <summary>
    /// Dialogue is refreshed before the base update each frame, and only after initialisation.
    /// </summary>
    protected override void Update()
    {
        if (!init)
        {
            return;
        }

        UpdateDialogue();

        base.Update();
    }


    /// <summary>
    /// Only the primary schedule, while showing the alibi, not recording, and with callbacks
    /// present, drives dialogue.
    /// </summary>
    public void UpdateDialogue(bool forceUpdate = false)
    {
        if(!showAlibi) {
            return;
        }

        if (!isPrimarySchedule)
        {
            return;
        }

        if (timeline.isRecording)
        {
            return;
        }

        if (updateDialogueForTestimony == null)
        {
            return;
        }

        // curActionGroup is compared by reference, so activation runs only when the group returned
        // for the current time changes, or when forceUpdate is set, not on every frame.
        nextActionGroup = activeTimelineData.GetNextActionGroupAtTime(timeline.time);

        bool actionGroupChanged = nextActionGroup != curActionGroup;
        if (actionGroupChanged || forceUpdate)
        {
            curActionGroup = nextActionGroup;
            // curActionGroup stays null here, so the next non-null group counts as a change.
            if(curActionGroup == null) {
                return;
            }

            // Voice-over needs the global setting and a clip id, and is never played when a forced
            // refresh finds the same group.
            bool playVO = GameManager.PlayVoiceOvers && actionGroupChanged && !string.IsNullOrEmpty(curActionGroup.voiceClipID);
            // A forced refresh, the "Start" group, a group starting at 0, or auto-pause being off
            // activates the group straight away; otherwise playback is interrupted and the group
            // activates later, with voice-over when playVO allows it.
            if ((forceUpdate) || (curActionGroup.id == "Start" || curActionGroup.startTime == 0f || !sc.enableTestimonyAutoPause))
            {
                if (playVO)
                {
                    ActivateCurActionGroupWithVO();
                }
                else
                {
                    ActivateCurActionGroup();
                }
            }
            else
            {
                // Until the handler invokes the passed activation, isNew stays set and no UI
                // callback fires.
                interruptTestimony(playVO ? (UnityEngine.Events.UnityAction)ActivateCurActionGroupWithVO : ActivateCurActionGroup);
            }
                        
        }
    }

    /// <summary>
    /// isNew is cleared before notifying, so the UI notification always receives false. The
    /// selection is then reset to 0, and the group's knowledge ids and text are pushed.
    /// </summary>
    private void ActivateCurActionGroup()
    {
        curActionGroup.isNew = false;

        updateScheduleUINotification(actor.name, curActionGroup.id, curActionGroup.isNew);
        updateScheduleActionSelection(actor.name, 0, curActionGroup.id, 0);

        updateKnowledge(GetKnowledgeIDsForActionGroup(), null, false, true);
        updateDialogueForTestimony(curActionGroup.text, curActionGroup.locDescID, true);
    }

    /// <summary>
    /// The activation runs first, so the UI is updated before the clip starts.
    /// </summary>
    private void ActivateCurActionGroupWithVO()
    {
        ActivateCurActionGroup();
        AudioController.PlayVO(curActionGroup.voiceClipID);
    }

    /// <summary>
    /// showAlibi is set to true just before the check, so verification always runs. isSpeaker only
    /// decides whether UpdateDialogue acts for this controller.
    /// </summary>
    public void SetAsPrimarySchedule(bool isSpeaker)
    {
        showAlibi = true;
        isPrimarySchedule = isSpeaker;

        if (showAlibi)
        {
            UpdateVerificationStates();
        }
    }

    /// <summary>
    /// A new ScheduleData built from schedule 0 replaces the current alibi, discarding earlier
    /// merges, and verification is redone.
    /// </summary>
    public void GenerateAlibiTimelineData()
    {
        this.activeTimelineData = new ScheduleData(scheduleDataList[0], true);
        UpdateVerificationStates();
    }

    /// <summary>
    /// Merges into activeTimelineData are lost here. A ReplaceAlibiTimeline change persists because
    /// it overwrote scheduleDataList[0].
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        GenerateAlibiTimelineData();
    }

    /// <summary>
    /// Makes this the speaking schedule and hands the final testimony, marked unseen, to the actor.
    /// The alibi becomes a copy of the schedule named by the element for this actor; with no such
    /// element, the current alibi stays. Verification runs again after the copy because the earlier
    /// pass saw the old alibi.
    /// </summary>
    public void SetFinalTimelineActive()
    {
        SetAsPrimarySchedule(true);

        finalTestimonyData.hasBeenSeen = false;
        finalTestimonyData.activeActorID = actor.name;
        actor.SetTestimonyData(finalTestimonyData);

        var validWitnessTimeline =
            finalTestimonyData.elements.Find(e => e.actorID == actor.name);  
        
        if(validWitnessTimeline != null) {
            activeTimelineData = new ScheduleData(scheduleDataList[validWitnessTimeline.scheduleIndex], true);
            UpdateVerificationStates();
        }
    }

    /// <summary>
    /// In gameplay with the alibi shown, scheduleIndex stays 0 and only the timeline's snapshot
    /// data changes. Index 0 uses alibi snapshots, a reuseSnapshot entry uses its SnapshotIndex,
    /// and any other index uses its own snapshot data. Waypoints return to the default set. Every
    /// other case defers to the base.
    /// </summary>
    public override void SetIndex(int index)
    {
        if (GameManager.Mode == GameMode.Gameplay && showAlibi)
        {
            scheduleIndex = 0;
            if(index == 0) {
                timeline.SetAlibiSnapshotDataActive();
            } else if(scheduleDataList[index].reuseSnapshot) {
                timeline.SetSnapshotDataActive(scheduleDataList[index].SnapshotIndex);
            } else {
                timeline.SetSnapshotDataActive(index);
            }
            
            UseDefaultWaypoints();
        }
        else
        {
            base.SetIndex(index);
        }
    }

    /// <summary>
    /// Requires waypointsList to hold at least one entry.
    /// </summary>
    void UseDefaultWaypoints()
    {
        if (waypointController == null)
        {
            return;
        }
        
        waypointController.AssignWaypointData(waypointsList[0]);
        waypointController.Refresh();
    }

    /// <summary>
    /// Groups flagged conflicting are skipped, and the first non-empty id returned wins. The result
    /// is string.Empty when nothing matches.
    /// </summary>
    public string ValidateContradiction(string contradictionID)
    {
        for (int i = 0; i < activeTimelineData.items.Count; i++)
        {
            if (activeTimelineData.items[i].conflicting)
            {
                continue;
            }

            string actionGroupID =  activeTimelineData.items[i].ValidateContradiction(contradictionID);
            if (!string.IsNullOrEmpty(actionGroupID))
            {
                return actionGroupID;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Schedule 0 and the alibi both become the same object as schedule index, so later edits to
    /// the alibi also change both list entries.
    /// </summary>
    public void ReplaceAlibiTimeline(int index)
    {
        activeTimelineData = scheduleDataList[0] = scheduleDataList[index];
    }

    /// <summary>
    /// Uses the span of curActionGroup, which must not be null.
    /// </summary>
    public void MergeScheduleAtCurrentAction(int index)
    {
        MergeSchedule(index, curActionGroup.startTime, curActionGroup.endTime);
    }

    /// <summary>
    /// curActionGroup is overwritten even when the id is absent, leaving it null and skipping the
    /// merge.
    /// </summary>
    public void MergeScheduleAtSpecificAction(int index, string id)
    {
        curActionGroup = activeTimelineData.items.Find((i) => i.id == id);
        if(curActionGroup != null) {
            MergeSchedule(index, curActionGroup.startTime, curActionGroup.endTime);
        }
    }

    /// <summary>
    /// Widens the window [startTime, endTime] until its edges line up with group boundaries in both
    /// schedules. Each pass collects overlapping groups from mergeFrom, then scans the alibi for
    /// groups that stick out. The groups collected on the last pass replace the alibi range
    /// firstMergeIndex..lastMergeIndex. Merged groups are the same objects as in mergeFrom, not
    /// copies.
    /// </summary>
    public void MergeSchedule(int index, float startTime, float endTime)
    {
        ScheduleData main = activeTimelineData;
        ScheduleData mergeFrom = scheduleDataList[index];

        var mergedActions = new List<ScheduleActionGroupData>();
        int firstMergeIndex = -1;
        // firstMergeIndex is reset on every pass, but lastMergeIndex keeps its latest value across
        // passes.
        int lastMergeIndex = main.items.Count - 1;

        float mergeStartTime = startTime;
        float mergeEndTime = endTime;

        bool expandsBelow = false;
        bool expandsAbove = false;
        TimespanComparisonData data;
        // Caps the widening at 100 passes, so windows that keep pushing each other outward cannot
        // loop forever.
        int attempts = 100;
        do
        {
            expandsBelow = false;
            expandsAbove = false;

            mergedActions.Clear();
            firstMergeIndex = -1;

            // The window start snaps to the first fitting group. An ExtendsBeyond group becomes
            // the whole window and ends the scan, and a StartsWithinEndsLater group stretches the
            // end and ends it too.
            for (int i = 0; i < mergeFrom.items.Count; i++)
            {
                data = new TimespanComparisonData(mergeFrom.items[i].startTime, mergeFrom.items[i].endTime, mergeStartTime, mergeEndTime);
                if (data.FitsWithin)
                {
                    if (mergedActions.Count == 0)
                    {
                        mergeStartTime = mergeFrom.items[i].startTime;
                    }
                    mergedActions.Add(mergeFrom.items[i]);
                    if (mergeFrom.items[i].endTime > mergeEndTime)
                    {
                        mergeEndTime = mergeFrom.items[i].endTime;
                    }
                }
                else if (data.ExtendsBeyond)
                {
                    mergedActions.Add(mergeFrom.items[i]);
                    mergeStartTime = mergeFrom.items[i].startTime;
                    mergeEndTime = mergeFrom.items[i].endTime;
                    break;
                }
                else if (data.StartsEarlierEndsWithin)
                {
                    mergeStartTime = mergeFrom.items[i].startTime;
                    mergedActions.Add(mergeFrom.items[i]);
                }
                else if (data.StartsWithinEndsLater)
                {
                    mergedActions.Add(mergeFrom.items[i]);
                    mergeEndTime = mergeFrom.items[i].endTime;
                    break;
                }
            }

            // An alibi group that reaches past either edge widens the window and sets a flag
            // forcing another pass, since the wider window may pull in more mergeFrom groups.
            // Groups that fit inside mark the range to replace.
            for (int i = 0; i < main.items.Count; i++)
            {
                data = new TimespanComparisonData(main.items[i].startTime, main.items[i].endTime, mergeStartTime, mergeEndTime);
                if (!data.NoOverlap)
                {
                    if (data.StartsEarlierEndsWithin)
                    {
                        mergeStartTime = main.items[i].startTime;
                        expandsBelow = true;
                    }
                    else if (data.StartsWithinEndsLater)
                    {
                        mergeEndTime = main.items[i].endTime;
                        expandsAbove = true;
                    }
                    else if (data.FitsWithin)
                    {
                        if (firstMergeIndex == -1)
                        {
                            firstMergeIndex = i;
                        }
                        lastMergeIndex = i;
                    }
                }
            }

            attempts--;
        } while ((expandsAbove || expandsBelow) && attempts > 0);

        // With nothing collected, the alibi is left untouched.
        if (mergedActions.Count == 0)
        {
            Debug.LogError(mergeFrom.actorID + ": Couldn't find action groups to insert");
            return;
        }

        // Clear "new" tags on action groups from previous merges
        for (int i = 0; i < main.items.Count; i++)
        {
            main.items[i].isNew = false;
        }

        // Merged groups report as new through TestimonyUpdated and AllAlibiSeen until
        // UpdateDialogue activates each one.
        for (int i = 0; i < mergedActions.Count; i++)
        {
            mergedActions[i].isNew = true;
        }

        // The snapshot merge covers the first merged start to the last merged end, which can be
        // narrower than the final window.
        float firstMergedTime = mergedActions[0].startTime;
        float lastMergedTime = mergedActions[mergedActions.Count - 1].endTime;

        // With firstMergeIndex 2 and lastMergeIndex 4, alibi groups 2, 3 and 4 are removed and the
        // merged groups are inserted at index 2, in order.
        main.items.RemoveRange(firstMergeIndex, (lastMergeIndex - firstMergeIndex) + 1);
        main.items.InsertRange(firstMergeIndex, mergedActions);
        timeline.MergeSnapshotsToAlibi(index, firstMergedTime, lastMergedTime);

        UpdateVerificationStates();
    }


    /// <summary>
    /// A single id can set both flags on the same group. Groups whose evidence id equals evidenceID
    /// by string equality are flagged.
    /// </summary>
    public void VerifyActionGroupsWithEvidence(string evidenceID)
    {
        for (int i = 0; i < activeTimelineData.items.Count; i++)
        {
            if (activeTimelineData.items[i].truthOfPhysicialityEvidenceID == evidenceID)
            {
                activeTimelineData.items[i].truthOfPhysicalityFound = true;
            }
            if (activeTimelineData.items[i].truthOfMotiviationEvidenceID == evidenceID)
            {
                activeTimelineData.items[i].truthOfMotivationFound = true;
            }
        }
    }

    /// <summary>
    /// Returns while lc is null. For each other actor whose testimony has been seen, a comparison
    /// schedule is chosen: that actor's witness-timeline entry in this actor's testimony, else the
    /// first schedule whose witnessID names them, else schedule 0. Every alibi group is then
    /// checked against it.
    /// </summary>
    public void UpdateVerificationStates()
    {
        if (lc == null)
        {
            return;
        }

        td = actor.GetTestimonyData();
        for (int i = 0; i < actors.Length; i++)
        {
            if (actors[i].name == actor.name)
            {
                continue;
            }

            if (actors[i] != null && !actors[i].GetTestimonyData().hasBeenSeen)
            {
                continue;
            }

            // 0 doubles as "not found", so a witness entry that points at schedule 0 also triggers
            // the search below.
            int otherSchedule = 0;
            if (td.witnessTimelines.Count > 0)
            {
                element = td.witnessTimelines.Find(w => w.actorID == actors[i].name);
                if (element != null)
                {
                    otherSchedule = element.scheduleIndex;
                }
            }

            if (otherSchedule == 0)
            {
                // if the other actor hasn't revealed a testimony yet, check all schedules
                for (int s = 0; s < scheduleDataList.Count; s++)
                {
                    if (scheduleDataList[s].witnessID == actors[i].name)
                    {
                        otherSchedule = s;
                        break;
                    }
                }
            }

            for (int j = 0; j < activeTimelineData.items.Count; j++)
            {
                VerifyMatchingEntries(activeTimelineData.items[j], scheduleDataList[otherSchedule]);
            }
        }
    }

    /// <summary>
    /// A group counts as corroborated only if every overlapping group in the other schedule has the
    /// same id. The first overlap sets both flags, and later overlaps can only clear them. For
    /// example, overlaps with ids A, A, B leave an alibi group A false. With no overlap, the alibi
    /// group's flag is left as it was.
    /// </summary>
    void VerifyMatchingEntries(ScheduleActionGroupData groupInAlibi, ScheduleData scheduleToCheck)
    {
        bool alibiHasInitialized = false;
        bool
        match = false;

        for (int i = 0; i < scheduleToCheck.items.Count; i++)
        {
            ScheduleActionGroupData group = scheduleToCheck.items[i];
            TimespanComparisonData data = new TimespanComparisonData(groupInAlibi.startTime, groupInAlibi.endTime, group.startTime, group.endTime);
            if (data.Overlap)
            {
                match = (groupInAlibi.id == group.id);
                if (!alibiHasInitialized)
                {
                    alibiHasInitialized = true;
                    groupInAlibi.corroborated = match;
                    group.corroborated = match;
                }
                else
                {
                    groupInAlibi.corroborated = groupInAlibi.corroborated && match;
                    group.corroborated = group.corroborated && match;
                }
            }
        }
    }

    /// <summary>
    /// A conflicting group is skipped by ValidateContradiction. An unknown id is ignored.
    /// </summary>
    public void SetConflictingStateAtSpecificAction(string actionGroupID)
    {
        var actionGroup = activeTimelineData.items.Find(i => i.id == actionGroupID);
        if(actionGroup != null) {
            actionGroup.conflicting = true;
        }
    }

    /// <summary>
    /// Shifts the waypoint indices of every action in every schedule when a waypoint is inserted or
    /// removed at index. Inserting at 3 turns indices 3 and 4 into 4 and 5; removing at 3 turns 3
    /// into 2 and 4 into 3.
    /// </summary>
    public void UpdateWaypointIndexAfterModification(int index, bool inserted)
    {
        int indexMod = (inserted) ? 1 : -1;
        ScheduleActionData action = null;
        for (int i = 0; i < scheduleDataList.Count; i++)
        {
            for (int j = 0; j < scheduleDataList[i].items.Count; j++)
            {
                for (int k = 0; k < scheduleDataList[i].items[j].actions.Count; k++)
                {
                    action = scheduleDataList[i].items[j].actions[k];
                    if (action.waypointIndex >= index)
                    {
                        action.waypointIndex += indexMod;
                    }
                }
            }
        }
    }
}
