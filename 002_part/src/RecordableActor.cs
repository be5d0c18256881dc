/*
 * Extends a non-player actor with what testimony and accusation need: its TestimonyData, its
 * sanctum evidence, and dialogue IDs built from the object's name. Initialize must run first. It
 * wires the controllers, collects knowledge data, disables the NavMesh agent and generates the
 * dialogue IDs that the getters below return. The schedule list and the snapshot list are handed
 * together to the schedule controller and the time controller. Line-of-sight objects are switched
 * one way for testimony and another way for investigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
/// <summary>
/// Class encapsulating the data of a scheduleable actor
/// </summary>
public class RecordableActor : NonPlayerActor
{

    #region Fields
    

    /// <summary>
    /// This must be non-null by the time Initialize runs, which writes this object's name into its
    /// activeActorID; SetTestimonyData can replace it.
    /// </summary>
    [SerializeField]
    TestimonyData testimonyData;

	public Sprite sanctumDefaultPortrait;
	public Sprite exorcismDefualtPortrait;
	public Sprite exorcismFlatPortrait;
    /// <summary>
    /// Each entry's sanctumRoomUnlocked flag is the state that UnlockSanctumEvidence sets and
    /// NewSanctumEvidenceUnlocked reads.
    /// </summary>
    public EvidenceController[] sanctumEvidence;

    // Dialogue tokens
    protected string askFailDialogueID;
    protected string contradictionFailDialogueID;

    /// <summary>
    /// These IDs stay null until GenerateDialogueIDs runs at the end of Initialize.
    /// </summary>
    protected string accusationOpportunitySuccessDialogueID;
    protected string accusationMeansSuccessDialogueID;
    protected string accusationMotiveSuccessDialogueID;

    protected string accusationOpportunityFailDialogueID;
    protected string accusationMeansFailDialogueID;
    protected string accusationMotiveFailDialogueID;



    // Controllers
    InterrogationController ic;
    #endregion

    #region Properties
    /// <summary>
    /// Simple Animation component attached to the actor's prefab. 
    /// Used to trigger animations based on the time scale of the actor's
    /// animation.
    /// </summary>
    /// <value>The simple animation.</value>
    public SimpleAnimation simpleAnimation { get; protected set; }
	#endregion

	#region Core Unity Functions
	#region Initialization

	public void Initialize (LevelController lc, PlayerActor pa, PlayerController pc, 
							UIManager um, KnowledgeController kc, 
							DialogueController dc, InterrogationController ic,
							SettingsController sc, RecordingController rc,
							GameMode mode)
    {
		base.Initialize(lc, pc, um, kc, dc, ic, sc);
		this.ic = ic;
        if (simpleAnimation == null)
        {
			
            // The search runs only when no SimpleAnimation is set yet, so a value already assigned
            // through the protected setter is kept.
            simpleAnimation = GetComponentInChildren<SimpleAnimation>();
        }

		//Initialize controller for player facing
		ActorFacingController afc = GetComponentInChildren<ActorFacingController>();
		if (afc)
		{
			afc.Initialize(pa, time, ic, rc);
		}

		// Only gameplay mode switches off both the LOS cone and the hider at start; in other modes
		// they stay as they are.
		if(mode == GameMode.Gameplay)
		{
			SetLOSForInvestigation();
		}

        // Initialize Knowledge Data
        knowledgeList = new List<KnowledgeData>();
        // A null container is logged and skipped, so knowledgeList can be shorter than
        // knowledgeDataContainers. The actor's own knowledge entry, if any, is appended last.
        for(int i = 0; i < knowledgeDataContainers.Count; i++)
        {
            if (knowledgeDataContainers[i] == null)
                Debug.LogError(name + ": knowledge data container null at index " + i);
            else
                knowledgeList.Add(knowledgeDataContainers[i].data);
        }
        // Intitialize actor knowledge data
		if (actorKnowledgeDataContainer)
		{
			knowledgeList.Add(actorKnowledgeDataContainer.data);
		}


        SelectionAvailable = true;

        testimonyData.activeActorID = name;
        
        // The agent always starts disabled, and SetNavMeshAgentEnabled turns it back on only while
        // recording is active and allowed. The obstacle is enabled in gameplay mode only.
        if(agent) agent.enabled = false;
        if (obstacle) obstacle.enabled = mode == GameMode.Gameplay;

        GenerateDialogueIDs();
    }

	#endregion

	#endregion

    #region Logic

	/// <summary>
	/// These ordered lists are indexed by GetAccusationDialogue, one list per accusation mode; an
	/// empty list makes its mode return null.
	/// </summary>
	[SerializeField]
	List<string> accusationSuspectDialogueIDs = new List<string>();

	[SerializeField]
	List<string> accusationOpportunityDialogueIDs = new List<string>();

	[SerializeField]
	List<string> accusationMeansDialogueIDs = new List<string>();

	[SerializeField]
	List<string> accusationMotiveDialogueIDs = new List<string>();



	/// <summary>
	/// Unlocks all sanctum evidence available to this actor
	/// </summary>
	/// <returns><c>true</c>, if sanctum evidence was unlocked, <c>false</c> otherwise.</returns>
	/// <param name="sanctumRooms">Sanctum rooms.</param>
	public bool UnlockSanctumEvidence(System.String[] sanctumRooms)
    {
        // A null room list unlocks nothing.
        if (sanctumRooms == null)
            return false;

		// The method returns at the first match, so at most one entry is unlocked per call,
		// searched in room order and then evidence order. Example: rooms [A, B] with A already
		// unlocked and B locked unlocks B and returns true.
		for (int j = 0; j < sanctumRooms.Length; j++)
		{
			for (int i = 0; i < sanctumEvidence.Length; i++)
			{
				if (sanctumRooms[j] == sanctumEvidence[i].sanctumRoomID && !sanctumEvidence[i].sanctumRoomUnlocked)
				{
					sanctumEvidence[i].sanctumRoomUnlocked = true;
					return true;
				}
			}
		}
        return false;
    }

    public bool NewSanctumEvidenceUnlocked()
    {
        if (sanctumEvidence == null)
            return false;
        
        for(int i = 0; i < sanctumEvidence.Length; i++)
        {
            // Returns true while any entry is unlocked but its ring is not yet shattered.
            if (sanctumEvidence[i].sanctumRoomUnlocked && !sanctumEvidence[i].sanctumRingShattered)
            {
                return true;
            }
        }
        return false;
    }

    public override void OnHighlight()
    {
        // Either condition is enough to highlight: no testimony is active, or the schedule
        // controller is showing the alibi.
        if(ic != null && !ic.TestimonyActive)
            base.OnHighlight();
        if (scheduleController != null && scheduleController.showAlibi)
            base.OnHighlight();
    }

    public override void OnUnhighlight()
    {
        // A selected actor stays highlighted, because unhighlighting is skipped while isSelected
        // is set.
        if (isSelected)
            return;
        base.OnUnhighlight();
    }
    #endregion

    #region Property encapsulation functions

    public void SetTestimonyData(TestimonyData _testimonyData)
    {
        testimonyData = _testimonyData;
    }

    public TestimonyData GetTestimonyData()
    {
        return testimonyData;
    }

    void GenerateDialogueIDs()
    {
        // The IDs follow the GameObject name, so renaming the object changes which dialogue
        // entries are looked up; for example, an object named Actor gets Actor_Ask_Fail.
        askFailDialogueID = name + "_Ask_Fail";
        contradictionFailDialogueID = name + "_Contradict_Fail";

        accusationOpportunityFailDialogueID = name + "_Accuse_Opportunity_Fail";
        accusationMeansFailDialogueID = name + "_Accuse_Means_Fail";
        accusationMotiveFailDialogueID = name + "_Accuse_Motive_Fail";

        accusationOpportunitySuccessDialogueID = name + "_Accuse_Opportunity_Success";
        accusationMeansSuccessDialogueID = name + "_Accuse_Means_Success";
        accusationMotiveSuccessDialogueID = name + "_Accuse_Motive_Success";
    }
    #endregion

    #region Scheduled Functions
    public void ResetAnims()
	{
        scheduleController.ResetAnims();
	}

    public string GetContradictionFailDialogue()
    {
        return contradictionFailDialogueID;
    }
    public string GetAskFailDialogue()
    {
        return askFailDialogueID;
    }
    /// <summary>
    /// In Suspect mode, an index at or past the end returns null. In the other three modes, an
    /// index at or past Count returns the generated success ID and a negative index returns the
    /// fail ID. Example: with 3 opportunity IDs, index 3 gives the opportunity success ID and -1
    /// gives the opportunity fail ID. An empty list falls through to null for every index.
    /// </summary>
    public string GetAccusationDialogue(AccusationMode mode, int index = 0)
    {
        switch (mode)
        {
            case AccusationMode.Suspect:
                if(accusationSuspectDialogueIDs.Count > 0)
                {
                    if (index >= accusationSuspectDialogueIDs.Count)
                        return null;
                    return accusationSuspectDialogueIDs[index];
                }
                break;
            case AccusationMode.Opportunity:
                if (accusationOpportunityDialogueIDs.Count > 0)
                {
                    if (index >= accusationOpportunityDialogueIDs.Count)
                        return accusationOpportunitySuccessDialogueID;
                    else if(index < 0)
                        return accusationOpportunityFailDialogueID;

                    return accusationOpportunityDialogueIDs[index];
                }
                break;
            case AccusationMode.Means:
                if (accusationMeansDialogueIDs.Count > 0)
                {
                    if (index >= accusationMeansDialogueIDs.Count)
                        return accusationMeansSuccessDialogueID;
                    else if (index < 0)
                        return accusationMeansFailDialogueID;

                    return accusationMeansDialogueIDs[index];
                }
                break;
            case AccusationMode.Motive:
                if (accusationMotiveDialogueIDs.Count > 0)
                {
                    if (index >= accusationMotiveDialogueIDs.Count)
                        return accusationMotiveSuccessDialogueID;
                    else if (index < 0)
                        return accusationMotiveFailDialogueID;

                    return accusationMotiveDialogueIDs[index];
                }
                break;
        }


        return null;
    }


    public void SetNavMeshAgentEnabled(bool enabled)
    {
        // Enabling the agent also needs the time controller to be recording and to allow
        // recording, while disabling needs only that an agent exists.
        if(agent) agent.enabled = enabled && time.isRecording && time.allowRecording;
    }

    Coroutine toggleRoutine = null;
    /// <summary>
    /// Call this method to toggle the associated animation off then on
    /// during the next frame.
    /// </summary>
    public void StartDelayedObjectToggle()
    {
        // Any pending toggle is stopped first. The new run disables the Animator again and
        // re-enables it a frame later, so the Animator ends enabled.
        if (toggleRoutine != null)
            StopCoroutine(toggleRoutine);
        toggleRoutine = StartCoroutine(DelayedObjectToggle());
    }
    IEnumerator DelayedObjectToggle()
    {
        if(simpleAnimation == null)
        {
            Debug.LogError(name + ": simple anim is null!");
            yield break;
        }
        // The Animator is looked up again on each line, so whichever Animator is found first under
        // the SimpleAnimation is the one that gets toggled.
        simpleAnimation.GetComponentInChildren<Animator>().enabled = false;
        yield return null;
        simpleAnimation.GetComponentInChildren<Animator>().enabled = true;
        toggleRoutine = null;
    }

    /// <summary>
    /// Updates the animation state component based on the state of 
    /// the attached actor's time controller
    /// </summary>
    protected void UpdateAnimationState()
    {
        if (simpleAnimation == null)
            return;
        // While recording, the SimpleAnimation and the locomotion controller's
        // onAnimatorMoveActive are both switched on. When not recording, only onAnimatorMoveActive
        // is switched off, and simpleAnimation stays enabled.
        if (time.isRecording)
        {
            if (!simpleAnimation.enabled)
            {
                simpleAnimation.enabled = true;
            }
            if (actorLocomotionController && !actorLocomotionController.onAnimatorMoveActive)
            {
                actorLocomotionController.onAnimatorMoveActive = true;
            }
        }
        else if (actorLocomotionController && actorLocomotionController.onAnimatorMoveActive)
        {
            actorLocomotionController.onAnimatorMoveActive = false;
        }
    }


    #endregion

    #region Alibi Time Functions
    public void ResetScheduleData()
    {
        // Without a schedule controller this method does nothing, the same as
        // SetScheduleAndSnapshotsList and GetScheduleDataList.
        if (scheduleController == null)
            return;

        scheduleController.Reset();
    }

    public ScheduleData GetAlibiScheduleData()
    {
        return scheduleController.activeTimelineData;
    }

    public List<ScheduleData> GetScheduleDataList()
    {
        if (scheduleController == null)
            return null;
        
        return scheduleController.scheduleDataList;
    }

    public void SetScheduleAndSnapshotsList(List<ScheduleData> scheduleList, List<SnapshotData> snapshotDataList)
    {
        if (scheduleController == null)
            return;
        // A null or empty schedule list leaves both the schedule controller and the time
        // controller untouched.
        if (scheduleList != null && scheduleList.Count > 0)
        {
            scheduleController.AssignScheduleData(scheduleList);
            // Gameplay mode builds the alibi timeline from the assigned schedules, while other
            // modes use the first schedule as it is.
            if(GameManager.Mode == GameMode.Gameplay)
                scheduleController.GenerateAlibiTimelineData();
            else
                scheduleController.activeTimelineData = scheduleController.scheduleDataList[0];

            // When the counts differ, a blank snapshot is inserted into the caller's list at the
            // index of each schedule marked reuseSnapshot, so that snapshot i lines up with
            // schedule i. Example: schedules [own, reuse, own] with snapshots [s0, s2] become [s0,
            // blank, s2].
            if (scheduleList.Count != snapshotDataList.Count)
            {
                for (int i = 0; i < scheduleList.Count; i++)
                {
                    if (scheduleList[i].reuseSnapshot)
                        snapshotDataList.Insert(i, new SnapshotData());
                } 
            }
            // Only slot 0 is resolved here. It is replaced by a new SnapshotData built from the
            // entry at snapshotIndex; for example, an index of 2 builds it from
            // snapshotDataList[2]. Other reused slots keep their blank snapshots.
            if (scheduleList[0].reuseSnapshot && scheduleList[0].snapshotIndex != 0)
            {
                snapshotDataList[0] = new SnapshotData(snapshotDataList[scheduleList[0].snapshotIndex]);
            }
            time.ImportSnapshots(snapshotDataList);
            
        }
    }

    public void SetLOSForTestimony(bool active)
    {
        if (losController == null)
            return;

        // Testimony shows either the cone or the hider, never both, while SetLOSForInvestigation
        // turns both off.
        if (active)
        {
            losController.ActivateLOSCone();
            losController.DeactivateLOSHider();
        }
        else
        {
            losController.DeactivateLOSCone();
            losController.ActivateLOSHider() ;
        }
    }
    public void SetLOSForInvestigation()
    {
        if (losController == null)
            return;
        losController.DeactivateLOSCone();
        losController.DeactivateLOSHider();
    }
    #endregion
}
