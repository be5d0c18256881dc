using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The editor's record, replay and edit modes, and the recording files: one actor's ActorData as
/// JSON, named after the actor. The file actions apply to every actor whose recording toggle is on.
/// </summary>
public class RecordingController : MonoBehaviour
{
    [SerializeField] private string recordingFolder = "Recordings";
    private const string FORMAT = ".json";
    // Vector3 and Quaternion lead back to themselves through properties such as normalized.
    private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

    private LevelController lc;
    private TimelineController tc;
    private RecordingPanel recordingPanel;
    private UI_SchedulePanel schedulePanel;
    private TimelineState mode = TimelineState.Inactive;

    public void Initialize(UIManager um, LevelController lc, TimelineController tc)
    {
        this.lc = lc;
        this.tc = tc;
        recordingPanel = um.GetPanel(PanelGroupType.Editing, "recording") as RecordingPanel;
        schedulePanel = um.GetPanel(PanelGroupType.Editing, "schedule") as UI_SchedulePanel;
        var fileIOPanel = um.GetPanel(PanelGroupType.Editing, "recordingFileIO") as UI_RecordingFileIOPanel;

        if (recordingPanel)
        {
            recordingPanel.AddAction("EditingMode", () => SetMode(TimelineState.Editing));
            recordingPanel.AddAction("RecordingMode", () => SetMode(TimelineState.Recording));
            recordingPanel.AddAction("ReplayingMode", () => SetMode(TimelineState.Replaying));
            recordingPanel.ResetTimespanRecordingState();
        }
        if (fileIOPanel)
        {
            fileIOPanel.AddAction("ExportRecording", ExportRecording);
            fileIOPanel.AddAction("ImportRecording", ImportRecording);
            fileIOPanel.AddAction("CreateNewRecording", CreateNewRecording);
        }

        SetRecordTimespan(false);
        SetMode(TimelineState.Editing);
    }

    public TimelineState GetMode()
    {
        return mode;
    }

    public void SetMode(TimelineState mode)
    {
        this.mode = mode;

        // A recording inside the time span replaces only that span and starts at its beginning.
        if (mode == TimelineState.Recording && tc.TimeSpanActive && schedulePanel)
            tc.OnTimelineStateChanged(mode, schedulePanel.timeSpanStartTime, schedulePanel.timeSpanEndTime);
        else
            tc.OnTimelineStateChanged(mode);

        // Replays start at the time span's beginning when a span is active.
        if (mode == TimelineState.Replaying) tc.ResetToTimespan();

        List<RecordableActor> actors = lc.GetAIActors();
        for (int i = 0; i < actors.Count; i++)
        {
            // The agents walk the schedules only while recording; replays come from the snapshots.
            if (actors[i].time) actors[i].SetNavMeshAgentEnabled(mode == TimelineState.Recording);
            if (actors[i].waypointController) actors[i].waypointController.UpdateRecorderMode(mode);
            // A recording starts each schedule afresh: at its start group, or inside a time span at
            // the group under the span's start.
            if (mode == TimelineState.Recording && actors[i].scheduleController)
            {
                if (tc.TimeSpanActive) actors[i].scheduleController.ActivateActionGroupAtTime(tc.GetCurTime());
                else actors[i].scheduleController.Restart();
            }
        }

        if (recordingPanel) recordingPanel.UpdateButtonStates(mode);
        if (schedulePanel) schedulePanel.SetInteraction(mode);
    }

    public void SetRecordTimespan(bool active)
    {
        tc.TimeSpanActive = active;
        if (schedulePanel)
        {
            schedulePanel.SetTimeSpanActive(active);
            tc.SetTimeSpan(schedulePanel.timeSpanStartTime, schedulePanel.timeSpanEndTime);
        }
    }

    #region Recording Files
    private void ExportRecording()
    {
        Directory.CreateDirectory(GetFolder());
        List<RecordableActor> actors = GetSelectedActors();
        for (int i = 0; i < actors.Count; i++)
        {
            File.WriteAllText(GetPath(actors[i]), JsonConvert.SerializeObject(new ActorData(actors[i]), jsonSettings));
        }
    }

    private void ImportRecording()
    {
        List<RecordableActor> actors = GetSelectedActors();
        for (int i = 0; i < actors.Count; i++)
        {
            string path = GetPath(actors[i]);
            if (!File.Exists(path))
            {
                Debug.LogError("RecordingController: No recording file at " + path);
                continue;
            }
            ActorData data = JsonConvert.DeserializeObject<ActorData>(File.ReadAllText(path), jsonSettings);
            actors[i].SetScheduleAndSnapshotsList(data.scheduleDataList, data.snapshotDataList);
            actors[i].SetWaypointDataList(data.waypointDataList);
            OnRecordingChanged(actors[i]);
        }
    }

    private void CreateNewRecording()
    {
        List<RecordableActor> actors = GetSelectedActors();
        for (int i = 0; i < actors.Count; i++)
        {
            // One fresh schedule with one empty snapshot set, and one path cut back to its first two points.
            actors[i].ResetScheduleData();
            actors[i].SetScheduleAndSnapshotsList(actors[i].GetScheduleDataList(), new List<SnapshotData> { new SnapshotData() });
            actors[i].ResetWayPointData();
            actors[i].SetWaypointDataList(new List<WaypointData> { actors[i].GetWaypointData() });
            OnRecordingChanged(actors[i]);
        }
    }

    private void OnRecordingChanged(RecordableActor actor)
    {
        actor.scheduleController.SetIndex(0);
        if (actor.waypointController) actor.waypointController.UpdateRecorderMode(mode);
        if (schedulePanel) schedulePanel.OnRefreshAll(actor.name);
    }

    /// <summary>
    /// Actors whose label has recording switched on; only actors with a schedule have recording data.
    /// </summary>
    private List<RecordableActor> GetSelectedActors()
    {
        return lc.GetAIActors().FindAll(a => a.scheduleController != null && a.time.allowRecording);
    }

    private string GetFolder()
    {
        return Application.persistentDataPath + "/" + recordingFolder;
    }

    private string GetPath(RecordableActor actor)
    {
        return GetFolder() + "/" + actor.name + FORMAT;
    }
    #endregion
}
