/*
 * Reports whether the current dialogue actor's schedule is running the action named by
 * selectedAction, and if so whether the timeline clock lies between startTime and endTime. Other
 * components, such as TimelineBasedCameraController, read CurTime and WithinDuration. Until
 * Initialize has run, Update does nothing.
 */
using UnityEngine;

public class TimelineBasedComponent : MonoBehaviour
{
    public string selectedAction;
    public float startTime;
    public float endTime;

    public bool WithinDuration { get; private set; }
    public float CurTime { get; private set; }

    TimelineController tc;
    InterrogationController ic;

    string actorId;
    string actionGroupId;
    int actionGroupIndex;

    /// <summary>
    /// Initialize controller. 
    /// To be called by later executing script with reference to loaded GameManager object
    /// </summary>
    /// <param name="gm">Up to date instance of GameManager</param>
    public void Initialize(GameManager gm)
    {
        tc = gm.timelineController;
        ic = gm.interrogationController;
        
        // selectedAction is split on '/': part 1 is the actor id and part 3 is the index and group
        // id joined by '-'. For example, "a/B/c/2-G" gives actor B, index 2 and group G, and only
        // the text between the first and second '-' becomes the group id.
        actorId = selectedAction.Split('/')[1];
        actionGroupIndex = int.Parse(selectedAction.Split('/')[3].Split('-')[0]);
        actionGroupId = selectedAction.Split('/')[3].Split('-')[1];
    }
    void Update()
    {
        if (tc)
        {
            if (SelectedActionMatch())
            {
                CurTime = tc.GetCurTime();
                // CurTime updates only while the action matches, so at other times it keeps its
                // last value.
                WithinDuration = startTime <= CurTime && CurTime <= endTime;
            }
            else
            {
                WithinDuration = false;
            }       
        }
    }
    bool SelectedActionMatch()
    {
        return ic.dialogueActor && ic.dialogueActor.GetID() == actorId &&
                ic.dialogueActor.scheduleController && ic.dialogueActor.scheduleController.activeTimelineData.Contains(actionGroupId);
    }
    public float GetRelativeFloatValue(float a, float b, float ta, float tb, float tx)
    {
        // This is linear in tx without the midnight wrap of TimeBasedComponent's version, and tx
        // outside ta..tb extrapolates.
        return a + (b - a) * (tx - ta) / (tb - ta);
    }
}
