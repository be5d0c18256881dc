/*
 * Holds serializable schedule data. A ScheduleData owns an ordered list of action groups, and each
 * group owns an ordered list of timed actions. Each action carries position, rotation, turn, look,
 * line-of-sight, animation and attachment settings. Copy constructors at each level build new
 * lists, so a copied schedule can be edited apart from its source. Time queries scan the lists in
 * order and return the first group or action whose inclusive start–end range holds the time.
 * Editing helpers insert groups or actions and shift or resize their times. They read waypoint
 * indices from neighbouring actions, so the groups they read from must hold at least one action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One timed step inside an action group, with its own time range and settings for position,
/// rotation, turning, looking, line of sight, animation and attachment.
/// </summary>
[Serializable]
public class ScheduleActionData
{
    [SerializeField]
    public string label;
    [SerializeField]
    public float startTime;
    [SerializeField]
    public float endTime;
    [SerializeField]
    public int waypointIndex;
    [SerializeField]
    public Vector3 rotation;
    [SerializeField]
    public bool rotationInstant;
    [SerializeField]
    public Vector3 position;
    [SerializeField]
    public bool positionInstant;

    /// <summary>
    /// Field initializers such as lerpDuration 1, turnSpeed 1 and lookSpeed 2 run before every
    /// constructor body, so the parameterless and labelled constructors also get these defaults.
    /// </summary>
    [SerializeField]
    public float lerpDuration = 1;
    [SerializeField]
    public bool useActionLengthForLerp = true;

    [SerializeField]
    public bool invisible;
    [SerializeField]
    public bool spawnFootprints;

    [SerializeField]
    public bool turnTowardTarget;
    [SerializeField]
    public Vector3 turnPos;

    [SerializeField]
    public ScheduleAttachmentData attachmentData = new ScheduleAttachmentData();

    [SerializeField]
    public bool turnInstant;
    [SerializeField]
    public float turnSpeed = 1;

    [SerializeField]
    public bool lookAtTarget;
    [SerializeField]
    public Vector3 lookPos;
    [SerializeField]
    public float lookSpeed = 2;
    [SerializeField]
    public bool lookInstant;

    [SerializeField]
    public bool adjustLOS;
    [SerializeField]
    public float losInnerDist = 10;
    [SerializeField]
    public float losOuterDist = 18;
    [SerializeField]
    public float losAdjustSpeed = 1;
    [SerializeField]
    public bool losAdjustInstant;
    [SerializeField]
    public bool losUseDistanceVisibility = true;

    [SerializeField]
    public float speed = 1;

    [SerializeField]
    public List<ScheduleAnimationParameterData> animParameters = new List<ScheduleAnimationParameterData>();

    [SerializeField]
    public List<ScheduleAnimationData> animStates = new List<ScheduleAnimationData>();

    public ScheduleActionData() { }

    //copy constructor
    public ScheduleActionData(ScheduleActionData data)
    {
        this.label = data.label;
        this.startTime = data.startTime;
        this.endTime = data.endTime;
        this.waypointIndex = data.waypointIndex;
        this.rotation = data.rotation;
        this.rotationInstant = data.rotationInstant;
        this.position = data.position;
        this.positionInstant = data.positionInstant;
        this.lerpDuration = data.lerpDuration;
        this.useActionLengthForLerp = data.useActionLengthForLerp;
        this.invisible = data.invisible;
        this.spawnFootprints = data.spawnFootprints;
        this.turnTowardTarget = data.turnTowardTarget;
        this.turnSpeed = data.turnSpeed;
        this.turnInstant = data.turnInstant;
        this.turnPos = data.turnPos;
        this.lookAtTarget = data.lookAtTarget;
        this.lookPos = data.lookPos;
        this.lookSpeed = data.lookSpeed;
        this.lookInstant = data.lookInstant;
        this.adjustLOS = data.adjustLOS;
        this.losInnerDist = data.losInnerDist;
        this.losOuterDist = data.losOuterDist;
        this.losAdjustSpeed = data.losAdjustSpeed;
        this.losAdjustInstant = data.losAdjustInstant;
        this.losUseDistanceVisibility = data.losUseDistanceVisibility;
        this.speed = data.speed;

        // The animation lists and the attachment data get new containers filled with element
        // copies, so editing the copy's animation or attachment settings leaves the source action
        // unchanged.
        this.animParameters = new List<ScheduleAnimationParameterData>();
        for (int i = 0; i < data.animParameters.Count; i++)
        {
            this.animParameters.Add(new ScheduleAnimationParameterData(data.animParameters[i]));
        }
        this.animStates = new List<ScheduleAnimationData>();
        for (int i = 0; i < data.animStates.Count; i++)
        {
            this.animStates.Add(new ScheduleAnimationData(data.animStates[i]));
        }

        this.attachmentData = new ScheduleAttachmentData(data.attachmentData);
    }

    /// <summary>
    /// Only label, times, speed and waypoint index are set; every other field keeps its initializer
    /// value.
    /// </summary>
    public ScheduleActionData(string label, float startTime, float endTime, int waypointIndex)
    {
        this.label = label;
        this.startTime = startTime;
        this.endTime = endTime;
        this.speed = 1;
        this.waypointIndex = waypointIndex;
    }

    public void AddAnimParameter()
    {
        animParameters.Add(new ScheduleAnimationParameterData());
    }
    public void RemoveAnimParameterAtIndex(int index)
    {
        // List.RemoveAt throws for an index outside the list, and no range check is made here.
        animParameters.RemoveAt(index);
    }

    public void AddAnimState()
    {
        animStates.Add(new ScheduleAnimationData());
    }
    public void RemoveAnimStateAtIndex(int index)
    {
        animStates.RemoveAt(index);
    }

    /// <summary>
    /// Removes the last animation state and does nothing on an empty list, unlike
    /// RemoveAnimStateAtIndex.
    /// </summary>
    public void RemoveAnimState()
    {
        if (animStates.Count > 0)
            animStates.RemoveAt(animStates.Count - 1);
    }

    /// <summary>
    /// Each of these setters assigns the passed value without checking it against the other time
    /// fields.
    /// </summary>
    public void OnLabelChanged(String l) { label = l; }

    public void OnStartTimeChanged(float t) { startTime = t; }

    public void OnEndTimeChanged(float t) { endTime = t; }

    public void OnSpeedChanged(float s) { speed = s; }
}

/// <summary>
/// A group of actions spanning startTime to endTime, with the testimony text, knowledge links and
/// contradiction pairs attached to it.
/// </summary>
[Serializable]
public class ScheduleActionGroupData
{
    [SerializeField]
    public string id;
    [SerializeField]
    public string locID;
    [SerializeField]
    public string locDescID;
    [SerializeField]
    public string label;
    [SerializeField]
    public string text;

    [SerializeField]
    public List<ScheduleActionData> actions = new List<ScheduleActionData>();

    [SerializeField]
    public float startTime;
    [SerializeField]
    public float endTime = 1;
    [SerializeField]
    public string voiceClipID;

    /// <summary>
    /// These flags are hidden from the inspector and are not set by the copy constructor, so a copy
    /// starts with them false until ScheduleData's copy constructor marks isNew.
    /// </summary>
    [HideInInspector]
    public bool isNew;
    [HideInInspector]
    public bool corroborated;
    [HideInInspector]
    public bool conflicting;
    [SerializeField]
    public List<string> knowledgeIDs = new List<string>();

    [SerializeField]
    public List<string> knowledgeLinks = new List<string>();

    [SerializeField]
    public int replacementStartOffset;
    [SerializeField]
    public int replacementEndOffset;

    [SerializeField]
    public bool truthOfSpecificity;

    /// <summary>
    /// contradictingKnowledgeIDs and contradictingDialogueIDs are parallel lists: entry j of one
    /// pairs with entry j of the other, and AddContradiction, RemoveContradiction and
    /// ValidateContradiction all rely on that pairing.
    /// </summary>
    [SerializeField]
    public List<string> contradictingKnowledgeIDs = new List<string>();
    [SerializeField]
    public List<string> contradictingDialogueIDs = new List<string>();

    [SerializeField]
    public bool truthOfPhysicalityFound;
    [SerializeField]
    public string truthOfPhysicialityEvidenceID;

    [SerializeField]
    public bool truthOfMotivationFound;
    [SerializeField]
    public string truthOfMotiviationEvidenceID;

    public ScheduleActionGroupData() { }

    /// <summary>
    /// locID and locDescID are not copied here; ScheduleData's copy constructor calls GenerateLocID
    /// on each copied group afterwards.
    /// </summary>
    public ScheduleActionGroupData(ScheduleActionGroupData data)
    {
        this.id = data.id;
        this.label = data.label;
        this.text = data.text;
        this.actions = new List<ScheduleActionData>();

        for (int i = 0; i < data.actions.Count; i++)
            this.actions.Add(new ScheduleActionData(data.actions[i]));

        // A negative time is logged and stored as 0 instead of being copied.
        if (data.startTime < 0)
        {
            Debug.LogError("Error copying ScheduleActionGroupData: " + data.id + " Start Time can't be < 0!");
            this.startTime = 0;
        }
        else
            this.startTime = data.startTime;

        if (data.endTime < 0)
        {
            Debug.LogError("Error copying ScheduleActionGroupData: " + data.id + " Start Time can't be < 0!");
            this.endTime = 0;
        }
        else
            this.endTime = data.endTime;

        this.voiceClipID = data.voiceClipID;

        this.knowledgeIDs = new List<String>();
        this.knowledgeIDs.AddRange(data.knowledgeIDs);

        this.knowledgeLinks = new List<String>();
        this.knowledgeLinks.AddRange(data.knowledgeLinks);

        this.contradictingKnowledgeIDs = new List<String>();
        this.contradictingKnowledgeIDs.AddRange(data.contradictingKnowledgeIDs);

        this.contradictingDialogueIDs = new List<String>();
        this.contradictingDialogueIDs.AddRange(data.contradictingDialogueIDs);

        this.truthOfSpecificity = data.truthOfSpecificity;
        this.truthOfPhysicialityEvidenceID = data.truthOfPhysicialityEvidenceID;
        this.truthOfMotiviationEvidenceID = data.truthOfMotiviationEvidenceID;
    }

    /// <summary>
    /// Builds a group whose single starting action sits at startPos and carries the given waypoint
    /// index.
    /// </summary>
    public ScheduleActionGroupData(string id, float startTime, float endTime, Vector3 startPos, int lastWaypointIndex = 0)
    {
        this.id = id;
        this.actions = new List<ScheduleActionData>();
        this.startTime = startTime;
        this.endTime = endTime;

        // The first action ends half a unit before the group but never before its start. For 0–10
        // it runs 0–9.5. For 0–0.3, Clamp(-0.2, 0, 0.3) gives 0, and a 0–0 group gives a 0–0
        // action.
        float actionEndTime = Mathf.Clamp(endTime - 0.5f, startTime, endTime);

        ScheduleActionData action = new ScheduleActionData("Start Action", this.startTime, actionEndTime, lastWaypointIndex);
        action.position = startPos;
        actions.Add(action);
    }

    /// <summary>
    /// Mathf.Round returns the even number for values ending in .5, so 2.5 becomes 2 and 3.5
    /// becomes 4. Group and action times are each rounded on their own.
    /// </summary>
    public void RoundTimeToNearestSecond()
    {
        this.startTime = Mathf.Round(this.startTime);
        this.endTime = Mathf.Round(this.endTime);

        for (int i = 0; i < actions.Count; i++)
        {
            actions[i].startTime = Mathf.Round(actions[i].startTime);
            actions[i].endTime = Mathf.Round(actions[i].endTime);
        }
    }

    /// <summary>
    /// Replace acts on every occurrence of "_type_", including any inside the level name or IDs.
    /// Example: level L1, id A, schedule S and actor X build L1_type_A_S_X. That gives locID
    /// L1/TESTIMONY_NAME_A_S_X and locDescID L1/TESTIMONY_DESC_A_S_X.
    /// </summary>
    public void GenerateLocID(string actorID, string scheduleID)
    {
        string s = GameManager.CurrentLevelName + "_type_" + id + "_" + scheduleID + "_" + actorID;
        locID = s.Replace("_type_", "/TESTIMONY_NAME_");
        locDescID = s.Replace("_type_", "/TESTIMONY_DESC_");
    }

    /// <summary>
    /// True when corroborated, or when truthOfSpecificity holds together with the motivation or the
    /// physicality truth being found.
    /// </summary>
    public bool IsVerified
    {
        get
        {
            return this.corroborated || (truthOfSpecificity && (truthOfMotivationFound || truthOfPhysicalityFound));
        }
    }

    /// <summary>
    /// Both bounds are inclusive, so a group ending at 5 and one starting at 5 both occur at time
    /// 5.
    /// </summary>
    public bool ShouldOccur(float time)
    {
        return (time >= this.startTime && time <= this.endTime);
    }

    /// <summary>
    /// Returns the index of the first action whose inclusive range holds time, so the earlier
    /// action wins at a shared boundary. Returns -1 when no action matches.
    /// </summary>
    public int GetNextActionIndex(float time)
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i].startTime <= time && actions[i].endTime >= time)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Trims the query and each stored knowledge ID before comparing. It returns the dialogue ID at
    /// the same position, or an empty string when nothing matches.
    /// </summary>
    public string ValidateContradiction(string contradictionID)
    {
        string dialogueID = "";
        contradictionID = contradictionID.Trim();
        for (int j = 0; j < contradictingKnowledgeIDs.Count; j++)
        {
            if (contradictingKnowledgeIDs[j].Trim() == contradictionID)
            {
                dialogueID = contradictingDialogueIDs[j];
                break;
            }
        }

        return dialogueID;
    }

    /// <summary>
    /// Moves the group start and shifts every action by the same offset, clamping each action into
    /// the new range while the group end stays. Example: group 10–20 with actions 12–15 and 15–18
    /// and new start 14 gives an offset of 4. The actions become 16–19 and 19–22, and the second is
    /// clamped to 19–20.
    /// </summary>
    public void SetStartTime(float newStartTime)
    {
        float startTimeOffset = newStartTime - this.startTime;

        this.startTime = newStartTime;

        for (int i = 0; i < actions.Count; i++)
        {
            actions[i].startTime = Mathf.Clamp(actions[i].startTime + startTimeOffset, this.startTime, this.endTime);
            actions[i].endTime = Mathf.Clamp(actions[i].endTime + startTimeOffset, this.startTime, this.endTime);
        }
    }

    /// <summary>
    /// The match uses exact float equality, so the last action follows only if its end equalled the
    /// old group end exactly. Other actions are left as they are.
    /// </summary>
    public void SetEndTime(float endTime)
    {
        //resize last action if last action lines up with action group end time
        if (actions.Count > 0 && actions[actions.Count - 1].endTime == this.endTime)
        {
            actions[actions.Count - 1].endTime = endTime;
        }

        this.endTime = endTime;
    }

    /// <summary>
    /// Shifts the group start and all actions by the offset without clamping. Example: group 5–10
    /// moved to start 8 gives an offset of 3 and ends at 13. With adjustEndTime false it keeps its
    /// end at 10 and so becomes shorter.
    /// </summary>
    public void OffsetTimeByStartTimeDifference(float newStartTime, bool adjustEndTime = true)
    {
        float startTimeOffset = newStartTime - this.startTime;

        for (int i = 0; i < actions.Count; i++)
        {
            actions[i].startTime += startTimeOffset;
            actions[i].endTime += startTimeOffset;
        }

        this.startTime = newStartTime;
        if (adjustEndTime)
            this.endTime += startTimeOffset;
    }

    /// <summary>
    /// index may equal actions.Count to append. The waypoint index comes from the action now at
    /// index, or from the previous action when appending, so appending to an empty list throws.
    /// </summary>
    public ScheduleActionData AddAction(float startTime, float endTime, int index)
    {
        Debug.Log("Start Time: " + startTime + "/ End Time: " + endTime);

        int waypointIndex = index < actions.Count ? actions[index].waypointIndex : actions[index - 1].waypointIndex;
        ScheduleActionData action = new ScheduleActionData("New Action", startTime, endTime, waypointIndex);

        if(index < actions.Count)
            actions.Insert(index, action);
        else
            actions.Add(action);

        // After the insert, actions[index - 1] is the action just before the new one, whose
        // position is copied; at index 0 the position stays at its default.
        if (index > 0)
            action.position = actions[index - 1].position;

        return action;
    }

    public void AddContradiction()
    {
        contradictingKnowledgeIDs.Add("Unknown ID");
        contradictingDialogueIDs.Add("Unknown ID");
    }

    /// <summary>
    /// Removes the pair at index from both parallel lists. An index at or past the knowledge list's
    /// count is logged instead of removed.
    /// </summary>
    public void RemoveContradiction(int index)
    {
        if (index < contradictingKnowledgeIDs.Count)
        {
            contradictingKnowledgeIDs.RemoveAt(index);
            contradictingDialogueIDs.RemoveAt(index);
        }
        else
            Debug.LogError(this.id + ": Failed to remove contradiction ID. index is out of range! " + index);
    }
}

/// <summary>
/// An animator state name with a transition duration, copied field by field by its copy
/// constructor.
/// </summary>
[Serializable]
public class ScheduleAnimationData
{
    [SerializeField]
    public string stateName;
    [SerializeField]
    public float transitionDuration;

    public ScheduleAnimationData() { }

    //copy constructor
    public ScheduleAnimationData(ScheduleAnimationData data)
    {
        this.stateName = data.stateName;
        this.transitionDuration = data.transitionDuration;
    }
}

/// <summary>
/// An animator parameter ID and its type, stored together with a bool, an int and a float value.
/// </summary>
[Serializable]
public class ScheduleAnimationParameterData
{
    [SerializeField]
    public string id;
    [SerializeField]
    public AnimatorControllerParameterType type;
    [SerializeField]
    public bool boolVal;
    [SerializeField]
    public int intVal;
    [SerializeField]
    public float floatVal;

    public ScheduleAnimationParameterData() { }

    //copy constructor
    public ScheduleAnimationParameterData(ScheduleAnimationParameterData data)
    {
        this.id = data.id;
        this.type = data.type;
        this.boolVal = data.boolVal;
        this.intVal = data.intVal;
        this.floatVal = data.floatVal;
    }
}
/// <summary>
/// Attachment settings for an action, copied field by field so each action owns its own instance.
/// </summary>
[Serializable]
public class ScheduleAttachmentData
{
    [SerializeField]
    public bool attached;
    [SerializeField]
    public bool useTwoHands;
    [SerializeField]
    public bool enablePhysics;
    [SerializeField]
    public string attachmentControllerID;
    [SerializeField]
    public int attachmentPointType;

    public ScheduleAttachmentData() { }

    //copy constructor
    public ScheduleAttachmentData(ScheduleAttachmentData data)
    {
        this.attached = data.attached;
        this.attachmentControllerID = data.attachmentControllerID;
        this.attachmentPointType = data.attachmentPointType;
        enablePhysics = data.enablePhysics;
        useTwoHands = data.useTwoHands;
    }
}

/// <summary>
/// One timeline: an actor's ordered action groups plus the IDs used to build localization keys and
/// to pick a snapshot.
/// </summary>
[Serializable]
public class ScheduleData
{
    [SerializeField]
    public string scheduleID = "";
    [SerializeField]
    public string actorID;
    [SerializeField]
    public string witnessID;
    [SerializeField]
    public int index;
    [SerializeField]
    public int snapshotIndex;
    [SerializeField]
    public bool reuseSnapshot;
    [SerializeField]
    public List<ScheduleActionGroupData> items = new List<ScheduleActionGroupData>();
    [SerializeField]
    public bool isFinalTimeline;
    [SerializeField]
    public Vector3 startPos;

    public ScheduleData()
    {
        scheduleID = "Default";
        this.actorID = "";
        this.witnessID = "";
    }

    /// <summary>
    /// scheduleID keeps its field initializer here, and actorID and witnessID stay null, unlike the
    /// parameterless constructor.
    /// </summary>
    public ScheduleData(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// Each group is copied, rounded to whole seconds and given localization IDs built from this
    /// schedule's actorID and scheduleID. When labelAllGroupsAsNew is true, every copied group is
    /// flagged isNew.
    /// </summary>
    public ScheduleData(ScheduleData data, bool labelAllGroupsAsNew = true)
    {
        this.scheduleID = data.scheduleID;
        this.actorID = data.actorID;
        this.index = data.index;
        this.witnessID = data.witnessID;
        this.snapshotIndex = data.snapshotIndex;
        this.reuseSnapshot = data.reuseSnapshot;
        this.isFinalTimeline = data.isFinalTimeline;
        this.items = new List<ScheduleActionGroupData>();
        this.startPos = data.startPos;

        ScheduleActionGroupData groupData = null;
        for (int i = 0; i < data.items.Count; i++)
        {
            groupData = new ScheduleActionGroupData(data.items[i]);
            groupData.RoundTimeToNearestSecond();
            groupData.GenerateLocID(this.actorID, this.scheduleID);

            this.items.Add(groupData);
        }

        if (labelAllGroupsAsNew)
        {
            for (int i = 0; i < this.items.Count; i++)
                this.items[i].isNew = true;
        }
    }

    /// <summary>
    /// Gives index unless reuseSnapshot is set, in which case snapshotIndex points at another
    /// schedule's recording.
    /// </summary>
    public int SnapshotIndex
    {
        get
        {
            if (!reuseSnapshot)
                return index;
            else
                return snapshotIndex;
        }
    }

    /// <summary>
    /// Inserts at the front a group with ID Start spanning 0–0, whose only action sits at startPos
    /// with waypoint index 0.
    /// </summary>
    public ScheduleActionGroupData AddStartActionGroupToData()
    {
        ScheduleActionGroupData group = new ScheduleActionGroupData("Start", 0, 0, startPos);

        items.Insert(0, group);

        return group;
    }

    /// <summary>
    /// The waypoint index comes from the last action of the group now at index, or of the previous
    /// group when appending; index 0 uses 0. The new group's first action is placed at the
    /// schedule's startPos, not at a neighbour's position.
    /// </summary>
    public ScheduleActionGroupData AddActionGroupToData(float startTime, float endTime, int index)
    {
        Debug.Log("Start Time: " + startTime + "/ End Time: " + endTime);

        int waypointIndex = 0;
        if (index > 0)
        {
            int actionIndex = 0;
            if (index < items.Count)
            {
                actionIndex = items[index].actions.Count - 1;
                waypointIndex = items[index].actions[actionIndex].waypointIndex;
            }
            else
            {
                actionIndex = items[index - 1].actions.Count - 1;
                waypointIndex = items[index - 1].actions[actionIndex].waypointIndex;
            }
        }

        ScheduleActionGroupData group = new ScheduleActionGroupData("New Action Group ", startTime, endTime, startPos, waypointIndex);

        if (index < items.Count)
            items.Insert(index, group);
        else
            items.Add(group);

        return group;
    }

    /// <summary>
    /// Returns the first group in list order whose inclusive range holds time, or null.
    /// </summary>
    public ScheduleActionGroupData GetNextActionGroupAtTime(float time)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].ShouldOccur(time))
            {
                return items[i];
            }
        }

        return null;
    }

    public void RoundTimeToNearestSecond()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].RoundTimeToNearestSecond();
        }
    }

    public void GenerateLocIDs()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].GenerateLocID(actorID, scheduleID);
        }
    }

    /// <summary>
    /// Besides counting, this renumbers waypointIndex on every action in list order from 0.
    /// Example: groups with 2 and 3 actions get indices 0–1 and 2–4, and it returns 5.
    /// </summary>
    public int GetTotalActionsCount()
    {
        int count = 0;
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items[i].actions.Count; j++)
            {
                items[i].actions[j].waypointIndex = count;
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Matches group IDs exactly, and a null items list gives false.
    /// </summary>
    public bool Contains(string actionGroupId)
    {
        if (items == null)
            return false;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].id == actionGroupId)
            {
                return true;
            }
        }
        return false;
    }
}
