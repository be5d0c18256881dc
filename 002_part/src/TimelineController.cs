/*
 * Sits between UI and gameplay and the level's CentralTimeline plus the "Characters" Chronos
 * clock. Initialize gathers local timelines from AI actors and recordable objects, configures the
 * central timeline and copies its total time to every local timeline. Pausing, time scale and
 * seeking all go through here and end in UpdateTemporalStates, which pushes scale, pause and
 * recording state to the timeline panel. Each frame, HandleAutoPause pauses at the start or the
 * end.
 */
using Chronos;
using ValteVex;
using System.Collections.Generic;
using UnityEngine;

public class TimelineController : MonoBehaviour
{

    /// <summary>
    /// The getter reads the clock directly, so it needs Initialize first. The setter does nothing
    /// until both the clock and the central timeline exist, then mirrors the pause to the central
    /// timeline.
    /// </summary>
    public bool IsPaused
    {
        get
        {
            return clock.paused;
        }
        set
        {
            if (clock != null && centralTimeline != null)
            {
                clock.paused = value;
                centralTimeline.SetPauseState(clock.paused);
                UpdateTemporalStates();
            }
        }
    }

    public void TogglePause()
    {
        IsPaused = !IsPaused;
    }

    public bool IsTempPaused { get; set; }

    public CentralTimeline centralTimeline;

    /// <summary>
    /// False when there is no central timeline, using Unity's object truth test.
    /// </summary>
    public bool CanReplay
    {
        get
        {
            return centralTimeline && centralTimeline.canReplay;
        }
    }

    /// <summary>
    /// Set by SetTimeSpan. The end bounds auto-pause while TimeSpanActive, and ResetToTimespan
    /// seeks to the start.
    /// </summary>
    float timeSpanStart;
    float timeSpanEnd;

    public bool TimeSpanActive { get; set; }

    bool init;
    RecordingController rc;
    TimelinePanel tp;
    UI_DialoguePanel dp;
    Clock clock;

    /// <summary>
    /// Time scale is clamped to three times speed in either direction.
    /// </summary>
    const float MAX_FORWARD_SPEED = 3f;
    const float MAX_REWIND_SPEED = -3f;

    public void Initialize(UIManager um, LevelController lc, RecordingController rc)
    {
        tp = um.GetPanel(PanelGroupType.Editing, "timeline") as TimelinePanel;
        dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        this.rc = rc;
        clock = Timekeeper.instance.Clock("Characters");

        RecordableActor[] actors = lc.GetAIActors().ToArray();
        RecordableObjectController[] priorStateObjects = lc.GetRecordableObjects().ToArray();
        List<LocalTimeline> localTimelines = new List<LocalTimeline>();
        
        for(int i = 0; i < actors.Length; i++) {
            // Actors without a LocalTimeline are skipped.
            if(actors[i].time) {
                localTimelines.Add(actors[i].time);
            }
        }

        for (int i = 0; i < priorStateObjects.Length; i++)
        {
            // Object timelines are added without a check and switched to snapshot data 0 straight
            // away.
            var timeline = priorStateObjects[i].GetComponent<LocalTimeline>();
            localTimelines.Add(timeline);
            timeline.SetSnapshotDataActive(0);
        }

        centralTimeline = GetComponent<CentralTimeline>();
        if (centralTimeline != null)
        {
            centralTimeline.Initialize(lc);
            centralTimeline.AssignActiveTimelines(localTimelines);
            centralTimeline.SetStartAndEndTimes(lc.startTime, lc.endTime);
            centralTimeline.SetSnapshotTimes(lc.ld.centralTimelineData.times);
            centralTimeline.allowRecording = true;
            // Time runs from the start only in editing mode.
            centralTimeline.SetTimeActive(GameManager.Mode == GameMode.Editing);
        }

        //sync the total time to the central timeline
        for(int i = 0; i < localTimelines.Count; i++)
        {
            localTimelines[i].totalTime = centralTimeline.totalTime;
        }

        init = true;
    }

    /// <summary>
    /// The order is: set the state, reset the scale to 1, then in editing mode clear snapshots in
    /// the span when it is non-empty and jump to its start. Every state except Recording is paused,
    /// then the UI is refreshed. With the default 0, 0 nothing is removed and time jumps to 0.
    /// </summary>
    public void OnTimelineStateChanged(TimelineState mode, float _startTime = 0f, float _endTime = 0f)
    {

        if (centralTimeline != null)
        {
            centralTimeline.SetTimelineState(mode);
        }

        SetTimeScale(1f);

        if (GameManager.Mode == GameMode.Editing)
        {
            if (_endTime != _startTime)
            {
                centralTimeline.RemoveSnapshotsInTimespan(_startTime, _endTime);
            }
            SkipToRealTime(_startTime);
        }

        if (mode != TimelineState.Recording)
        {
            IsPaused = true;
        }

        UpdateTemporalStates();

        if (tp) {
            tp.SetInteraction(mode);
        }
    }

    public float GetTimeScale()
    {
        return clock.localTimeScale;
    }

    /// <summary>
    /// The scale is clamped to -3..3, so 5 becomes 3. When replay is possible, movement past either
    /// bound is cancelled; at time 0 a scale of -2 becomes 0. A zero scale pauses the clock and a
    /// non-zero scale unpauses it.
    /// </summary>
    public void SetTimeScale(float timeScale)
    {
        if (clock == null)
        {
            return;
        }

        clock.localTimeScale = Mathf.Clamp(timeScale, MAX_REWIND_SPEED, MAX_FORWARD_SPEED);
        if (CanReplay)
        {
            if (centralTimeline.time <= 0 && clock.localTimeScale < 0f) {
                clock.localTimeScale = 0f;
            }
            else if (centralTimeline.time >= GetTotalTime() && clock.localTimeScale > 0f) {
                clock.localTimeScale = 0f;
            }
        }

        if (!clock.paused && clock.localTimeScale == 0f)
        {
            clock.paused = true;
        }
        else if (clock.paused && clock.localTimeScale != 0f)
        {
            clock.paused = false;
        }

        UpdateTemporalStates();
    }

    public float GetTimeOfDay()
    {
        if (centralTimeline == null)
        {
            return 0f;
        }

        return centralTimeline.GetTimeOfDay();
    }

    public float GetCurTime()
    {
        return centralTimeline.time;
    }

    public void SetCurTime(float time)
    {
        centralTimeline.time = time;
    }

    public float GetTotalTime()
    {
        return centralTimeline.totalTime;
    }

    /// <summary>
    /// Target time is for continuous scubbing and rewording
    /// </summary>
    public float GetTargetTime()
    {
        return centralTimeline.targetTime;
    }

    public bool IsLerpingToTargetTime()
    {
        return centralTimeline.IsLerpingToTargetTime();
    }

    public void UpdateTargetTime()
    {
        centralTimeline.UpdateTargetTime();
    }

    /// <summary>
    /// Dragging passes speed 0 instead of the given speed. The slider is refreshed only when
    /// auto-pause did not fire, because that path already refreshes it through IsPaused.
    /// </summary>
    public void SetNormalizedTime(float time, float speed, bool dragged = false)
    {
        if(dragged) {
            centralTimeline.SkipToNormalizedTime(time, 0f);
        } else {
            centralTimeline.SkipToNormalizedTime(time, speed);
        }

        var hasJumped = HandleAutoPause();

        if(!hasJumped) {
            if(tp) {
                tp.UpdateTimeSlider();
            }
        }
    }

    public void SetTime(float t)
    {
        centralTimeline.SkipToRealTime(t, 0f);
        var hasJumped = HandleAutoPause();

        if(!hasJumped) {
            if(tp) {
                tp.UpdateTimeSlider();
            }
        }
    }

    /// <summary>
    /// The pause must come after SetTimeScale, since a non-zero scale unpauses the clock.
    /// </summary>
    public void SkipToBeginning()
    {
        centralTimeline.SkipToNormalizedTime(0f, 0f);
        SetTimeScale(1f);
        IsPaused = true;
    }

    public void SkipToRealTime(float _time)
    {
        centralTimeline.SkipToRealTime(_time, 0f);
        SetTimeScale(1f);
    }

    /// <summary>
    /// The scale is set to -1 so resuming plays backwards, and the pause follows it for the same
    /// reason as in SkipToBeginning.
    /// </summary>
    public void SkipToEnd()
    {
        centralTimeline.SkipToNormalizedTime(1f, 0f);
        SetTimeScale(-1f);
        IsPaused = true;
    }

    /// <summary>
    /// A negative argument leaves that bound unchanged, so SetTimeSpan(5) changes only the start.
    /// </summary>
    public void SetTimeSpan(float _timeSpanStart = -1f, float _timeSpanEnd = -1f)
    {
        if (_timeSpanStart >= 0f)
        {
            timeSpanStart = _timeSpanStart;
        }
        if (_timeSpanEnd >= 0f)
        {
            timeSpanEnd = _timeSpanEnd;
        }
    }

    public void ResetToTimespan()
    {
        if (TimeSpanActive)
        {
            SetTime(timeSpanStart);
        }

    }

    public void SetTimeActive(bool active)
    {
        centralTimeline.SetTimeActive(active);
    }

    /// <summary>
    /// Returns true if the simulation has reached the end or beginning and has changed the time due to auto-pause.
    /// </summary>
    public bool HandleAutoPause()
    {

        if (IsPaused)
        {
            return false;
        }

        // While recording, auto-pause applies only when a time span is active.
        if(centralTimeline.isRecording && !TimeSpanActive) {
            return false;
        }

        if(!centralTimeline.canReplay) {
            return false;
        }

        // The end bound is the span end when a span is active and the total time otherwise. The
        // start bound is always 0.
        var end = TimeSpanActive ? timeSpanEnd : GetTotalTime();
        if (centralTimeline.time >= end && clock.localTimeScale > 0f)
        {
            Debug.Log("====end of replay====");
            IsPaused = true;
            dp.UpdateUIState();
            return true;
        }
        else if (centralTimeline.time <= 0 && clock.localTimeScale < 0f)
        {
            Debug.Log("====start of replay====");
            IsPaused = true;
            dp.UpdateUIState();
            return true;
        }

        return false;
    }

    private void Update()
    {
        if (!init)
        {
            return;
        }

        // In editing mode, reaching a bound while recording switches the recording controller to
        // replaying.
        var hasJumped = HandleAutoPause();
        if(hasJumped && GameManager.Mode == GameMode.Editing && rc.GetMode() == TimelineState.Recording) {
            rc.SetMode(TimelineState.Replaying);
        }
    }

    public void UpdateTemporalStates()
    {
        // Skipped before Initialize or without a central timeline.
        if (init && centralTimeline)
        {
            centralTimeline.UpdateTimescale();

            if (tp)
            {
                tp.OnTimeScaleChanged(clock.localTimeScale, clock.paused);
                tp.OnRecordingStateChanged(centralTimeline.isRecording);
                tp.UpdateTimeSlider();
            }
        }
    }

    public void Restart()
    {
        centralTimeline.Restart();
    }

    public void ResetRecording()
    {
        centralTimeline.ResetRecording();
        // Seeks again to the same time after the reset, which also runs auto-pause and the slider
        // refresh.
        SetTime(GetCurTime());
    }
}
