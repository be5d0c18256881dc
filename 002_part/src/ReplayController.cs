using UnityEngine;

/// <summary>
/// Shows and hides the schedule replay: the HUD schedule panel with a draggable time marker while
/// the central timeline replays the recorded testimonies.
/// </summary>
public class ReplayController : MonoBehaviour
{
    public bool ReplayActive { get; private set; }

    private TimelineController tc;
    private InterrogationController ic;
    private UI_SchedulePanel schedulePanel;

    public void Initialize(GameManager gm, UIManager um)
    {
        tc = gm.timelineController;
        ic = gm.interrogationController;
        schedulePanel = um.GetPanel(PanelGroupType.HUD, "schedule") as UI_SchedulePanel;
    }

    public void ReInitialize()
    {
        ReplayActive = false;
        schedulePanel.ReinitilizeData();
    }

    /// <summary>
    /// The level's saved schedules have been applied, so the schedule rows are rebuilt from them.
    /// </summary>
    public void OnLoadData()
    {
        schedulePanel.OnDataLoaded();
    }

    public void ShowIndividualReplay(bool paused)
    {
        ReplayActive = true;
        schedulePanel.ShowIndividualSchedule(ic.dialogueActor != null ? ic.dialogueActor.name : "");
        schedulePanel.SetInteraction(TimelineState.Replaying);
        schedulePanel.EnableTimeMarker();

        // Changing the state leaves the clock paused.
        tc.OnTimelineStateChanged(TimelineState.Replaying);
        if (!paused) tc.IsPaused = false;
    }

    /// <summary>
    /// Also the exit of the timeline panel and of the testimony overlay: a running testimony is ended, and ending it hides the replay.
    /// </summary>
    public void HideReplay()
    {
        if (ic.TestimonyActive)
        {
            ic.HideTestimony();
            return;
        }

        schedulePanel.SetInteraction(TimelineState.Inactive);
        schedulePanel.DisableTimeMarker();
        schedulePanel.Hide();

        // In the editor the timeline belongs to the RecordingController.
        if (GameManager.Mode != GameMode.Editing) tc.OnTimelineStateChanged(TimelineState.Inactive);
        ReplayActive = false;
    }
}
