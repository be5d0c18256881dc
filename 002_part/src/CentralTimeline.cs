/*
 * Master timeline that drives a set of LocalTimelines. Its length is fixed to timelineMaxDuration,
 * and it forwards timescale, state, pause and time skips to each registered child. Every frame it
 * updates the children and maps its normalized time onto the sky's time of day and an audio
 * parameter. A skip either jumps at once or, outside editing mode with a positive speed, starts
 * the LerpTo coroutine, which eases toward targetTime, drags the children along and plays scrub
 * sounds. Initialize must supply the LevelController before any lerp runs, because LerpTo and
 * InterruptTimeLerp call its audio controller without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AzureSky;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Chronos;
using Chronosight;

public class CentralTimeline : Timeline {
    [SerializeField] private AzureSkyController skyController = null;
    [SerializeField] private LocalTimeline weatherTimeline = null;
    
    /* Variables */
    public float timelineMaxDuration = 160f;
    /// <summary>
    /// Time the timeline is heading toward. LerpTo reads it every frame, so changing it mid-lerp
    /// redirects the running ease instead of starting a new one.
    /// </summary>
    [HideInInspector]
    public float targetTime = 0f;
    /// <summary>
    /// Scales how fast the LerpTo blend factor grows. The growth is also divided by the remaining
    /// distance, so the ease speeds up near the target.
    /// </summary>
    public float lerpSpeed = 3f;
    /// <summary>
    /// LerpTo stops once time is within this many seconds of targetTime, then jumps the rest of the
    /// way exactly.
    /// </summary>
    public float precisionDelta = 0.9f;

    public float defualtSpeed = 1f;

    // Public functions ----

    private LocalTimeline[] activeTimelines;
    /// <summary>
    /// Cached child count that bounds every forwarding loop. It stays 0 until AssignActiveTimelines
    /// runs, so those loops do nothing before then.
    /// </summary>
    private float activeTimelineLength = 0;

    /// <summary>
    /// Start and end times are held as fractional hours, and time of day is interpolated between
    /// them.
    /// </summary>
    private float startWorldTime;
    private float endWorldTime;

    /// <summary>
    /// Non-null exactly while LerpTo runs, so the rest of the class uses it as a busy flag.
    /// </summary>
    private Coroutine timeLerpRoutine = null;

    /// <summary>
    /// Turns (hours, minutes) into fractional hours; for example, (6, 30) becomes 6 + 30/60 = 6.5.
    /// </summary>
    public void SetStartAndEndTimes(Vector2Int startWorldTime, Vector2Int endWorldTime) {
        this.startWorldTime = startWorldTime.x + startWorldTime.y / 60f;
        this.endWorldTime = endWorldTime.x + endWorldTime.y / 60f;
    }

    public float GetTimeOfDay() {
        return Mathf.Lerp(startWorldTime, endWorldTime, time / totalTime);
    }

    private LevelController lc = null;
    private bool init = false;
    /// <summary>
    /// Setting init lets Update drive the audio time parameter from now on.
    /// </summary>
    public void Initialize(LevelController lc) {
        this.lc = lc;
        init = true;
    }

    /// <summary>
    /// The weather timeline is appended to the caller's own list before the list is copied into the
    /// array, so the caller sees the extra entry.
    /// </summary>
    public void AssignActiveTimelines(List<LocalTimeline> activeTimelines) {
        if (weatherTimeline != null) {
            activeTimelines.Add(weatherTimeline);
            if (weatherTimeline.particleSystem != null) {
                weatherTimeline.particleSystem.Play();
            }
        }

        this.activeTimelines = activeTimelines.ToArray();
        activeTimelineLength = this.activeTimelines.Length;
    }

    // Overridden functionss ----

    protected override IRecorder recorder => null;

    /// <summary>
    /// Replay is possible whenever timelineMaxDuration is positive, because totalTime returns that
    /// field.
    /// </summary>
    public override bool canReplay => totalTime > 0;

    public override float totalTime {
        get { return timelineMaxDuration; }
    }

    public override void UpdateTimescale() {
        base.UpdateTimescale();

        for (int i = 0; i < activeTimelineLength; i++) {
            activeTimelines[i].UpdateTimescale();
        }
    }

    //on skip to time change, update other timelines
    protected override void Update() {
        // Children are advanced here through ForceUpdate, since LocalTimeline's own Update does
        // nothing.
        base.Update();

        for (int i = 0; i < activeTimelineLength; i++) {
            activeTimelines[i].ForceUpdate();
        }

        if (skyController != null) {
            // With time 80 of 160 and a day running from 6.0 to 18.0, the override is Lerp(6, 18,
            // 0.5) = 12.0.
            skyController.timeOverride = Mathf.Lerp(startWorldTime, endWorldTime, time / timelineMaxDuration);
        }

        if (init) {
            // The audio parameter is a 0 to 100 percentage of progress, clamped so that times past
            // the end stay at 100.
            lc.AudioController.SetTimeParam(100f * Mathf.Clamp01(time / timelineMaxDuration));
        }
    }

    public override List<float> snapshotTimes {
        get { return null; }
    }

    public override void CacheComponents() {
        components.Clear();
    }

    /// <summary>
    /// The sky jumps to the end time here, and the next Update recomputes it from time.
    /// </summary>
    public void SetTimeActive(bool active) {
        if (skyController != null) {
            skyController.timeOverride = endWorldTime;
        }
        SetTimelineState(active ? TimelineState.Active : TimelineState.Paused);
    }

    /// <summary>
    /// Normalized 0.5 on a 160-second timeline skips to 80 seconds.
    /// </summary>
    public void SkipToNormalizedTime(float normalizedTime, float speed = 0f) {
        SkipToRealTime(normalizedTime * totalTime, speed);
    }

    public bool IsLerpingToTargetTime() {
        return timeLerpRoutine != null;
    }

    /// <summary>
    /// Stops the ease where it is; the children keep the time they were last moved to.
    /// </summary>
    public void InterruptTimeLerp() {
        if (timeLerpRoutine != null) {
            StopCoroutine(timeLerpRoutine);
            timeLerpRoutine = null;
            lc.AudioController.PlayScrubEndTimeline();
        }
    }

    /// <summary>
    /// Eases time toward targetTime one frame at a time until it is within precisionDelta, then
    /// finishes with an exact jump and clears timeLerpRoutine.
    /// </summary>
    private IEnumerator LerpTo() {
        //smoothly lerp to next position
        float lerp = 0f;
        float elapsedTime = 0f;
        bool playSnap = false;
        float prevTargetTime = targetTime;
        lc.AudioController.PlayScrubStartTimeline();
        while (Mathf.Abs(time - targetTime) > precisionDelta) {
            // While the game timescale is 0 the loop only yields, so a paused game freezes the
            // ease without ending it.
            if (Time.timeScale != 0f) {
                time = Mathf.Lerp(time, targetTime, lerp);
                // The increment is divided by the remaining distance. With lerpSpeed 3, deltaTime
                // 0.02, timescale 1 and 30 seconds left, the factor grows by 0.002; with 3 seconds
                // left it grows by 0.02.
                lerp += lerpSpeed * Time.deltaTime * Time.timeScale / Mathf.Abs(targetTime - time);

                //if moving target, reset lerp to its original position
                if (prevTargetTime != targetTime) {
                    // Restarting the factor at 0 makes the new ease begin from the current time
                    // rather than jumping partway toward the new target.
                    lerp = 0f;
                    prevTargetTime = targetTime;
                }

                for (int i = 0; i < activeTimelineLength; i++) {
                    activeTimelines[i].SkipToRealTime(time, 0f);
                }

                if (!playSnap) {
                    // elapsedTime only grows while the timescale is non-zero, so the snap sound
                    // plays once, after that much unpaused scrubbing.
                    if (elapsedTime >= UI_SchedulePanel.MIN_DRAG_TIME) {
                        //play snap sound
                        lc.AudioController.PlaySnapTimeline();
                        playSnap = true;
                    }
                    elapsedTime += Time.deltaTime;
                }
            }
            
            yield return null;
        }

        lc.AudioController.PlayScrubEndTimeline();

        // This closes the last sub-precisionDelta gap exactly, for the children too.
        SkipToRealTimeWithoutlerp(targetTime);

        // Clearing the handle lets the next SkipToRealTime with a positive speed start a new lerp.
        timeLerpRoutine = null;
    }

    /// <summary>
    /// In editing mode every skip is immediate. Otherwise a zero or negative speed jumps at once,
    /// unless a lerp is running, in which case the call is ignored and targetTime is left
    /// unchanged. A positive speed sets targetTime and starts LerpTo only if none is running; a
    /// running lerp picks up the new target itself.
    /// </summary>
    public override void SkipToRealTime(float realTime, float speed = 0f) {
        if (GameManager.Mode == GameMode.Editing) {
            targetTime = realTime;
            SkipToRealTimeWithoutlerp(realTime);
        }
        else {
            if (speed <= 0) {
                if (timeLerpRoutine != null) {
                    return;
                }
                targetTime = realTime;
                SkipToRealTimeWithoutlerp(realTime);
            }
            else {
                targetTime = realTime;
                if (timeLerpRoutine == null) {
                    timeLerpRoutine = StartCoroutine(LerpTo());
                }
            }
        }
    }

    /// <summary>
    /// Keeps targetTime in step with time when no lerp is steering it.
    /// </summary>
    public void UpdateTargetTime() {
        if (timeLerpRoutine == null) {
            targetTime = time;
        }
    }

    private void SkipToRealTimeWithoutlerp(float realTime) {
        time = realTime;
        // Times below 0.05 seconds snap to exactly 0 before being passed to the children.
        if (realTime < 0.05f) {
            time = 0f;
        }

        for (int i = 0; i < activeTimelineLength; i++) {
            activeTimelines[i].SkipToRealTime(time, 0f);
        }
    }

    public override void SetTimelineState(TimelineState state) {
        base.SetTimelineState(state);

        for (int i = 0; i < activeTimelineLength; i++) {
            activeTimelines[i].SetTimelineState(state);
        }
    }

    public void RemoveSnapshotsInTimespan(float startTime, float endTime) {
        for (int i = 0; i < activeTimelineLength; i++) {
        }
    }

    public override void SetPauseState(bool _isPaused) {
        base.SetPauseState(_isPaused);

        for (int i = 0; i < activeTimelineLength; i++) {
            activeTimelines[i].SetPauseState(_isPaused);
        }
    }

    public void SetSnapshotTimes(List<float> times) {
    }

    protected void CleanSnapshotData() {
    }

    /// <summary>
    /// Picks the child with the largest totalTime, keeping the first on ties and index 0 if none is
    /// positive, and passes that child's snapshot times to SetSnapshotTimes.
    /// </summary>
    public override void ResetRecording() {
        float maxDuration = 0f;
        int maxTimelineIndex = 0;
        for (int i = 0; i < activeTimelineLength; i++) {
            if (activeTimelines[i].totalTime > maxDuration) {
                maxTimelineIndex = i;
                maxDuration = activeTimelines[i].totalTime;
            }
        }
        SetSnapshotTimes(activeTimelines[maxTimelineIndex].snapshotTimes);
    }
}

/// <summary>
/// Serializable container for a list of timeline times.
/// </summary>
[Serializable]
public class CentralTimelineData {
    public List<float> times;
}
