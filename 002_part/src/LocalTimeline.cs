/*
 * Per-object timeline whose automatic Update does nothing; CentralTimeline advances it by calling
 * ForceUpdate each frame. ForceRecord captures a snapshot on each present recorder while recording
 * is on. ResetRecording only rewinds when recording is not allowed, and otherwise clears the base
 * recording and resets components and recorders.
 */
using UnityEngine;
using Chronos;

public class LocalTimeline : Timeline {
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It ensures at least
    /// one snapshot data entry and sets global mode, the "Characters" clock and a 400-second
    /// recording duration.
    /// </summary>
    private void Reset() {
        if (snapshotDataList.Count == 0) {
            AddNewSnapshotData();
        }
        mode = Chronos.TimelineMode.Global;
        globalClockKey = DEFAULT_CLOCK;
        recordingDuration = DEFAULT_RECORDING_DURATION;
    }

    private const float DEFAULT_RECORDING_DURATION = 400f;
    private const string DEFAULT_CLOCK = "Characters";

    protected override void Update() {
        //Do nothing
    }

    public void ForceRecord() {
        if (!isRecording)
            return;
        // The rigidbody recorder takes precedence, so the transform recorder records only when
        // there is no rigidbody.
        if (rigidbody != null) {
            rigidbody.Record();
        }
        else if (transform != null) {
            transform.Record();
        }
        if (animatorRecorder != null) {
            animatorRecorder.Record();
        }
        if (simpleAnimationRecorder != null) {
            simpleAnimationRecorder.Record();
        }
        if (actorFacingRecorder != null) {
            actorFacingRecorder.Record();
        }
        if (actorFootprintRecorder != null) {
            actorFootprintRecorder.Record();
        }
        if (losRecorder != null) {
            losRecorder.Record();
        }
        if (dynamicBoneRecorder != null) {
            dynamicBoneRecorder.Record();
        }
    }

    public override void ResetRecording() {
        // When recording is not allowed, the recorded data is kept and only these recorders'
        // playback index goes back to the start.
        if (!allowRecording) {
            if (rigidbody != null) {
                rigidbody.SetSnapshotIndexToStart();
            }
            else if (transform != null) {
                transform.SetSnapshotIndexToStart();
            }
            if (animatorRecorder != null) {
                animatorRecorder.SetSnapshotIndexToStart();
            }
            if (simpleAnimationRecorder != null) {
                simpleAnimationRecorder.SetSnapshotIndexToStart();
            }
            return;
        }

        // When recording is allowed, the base reset runs first, then each cached component and
        // these recorders are reset.
        base.ResetRecording();

        for (int i = 0; i < components.Count; i++) {
            components[i].Reset();
        }

        if (rigidbody != null) {
            rigidbody.Reset();
        }
        else if (transform != null) {
            transform.Reset();
        }
        if (animatorRecorder != null) {
            animatorRecorder.Reset();
        }
        if (simpleAnimationRecorder != null) {
            simpleAnimationRecorder.Reset();
        }
    }

    /// <summary>
    /// Runs the base timeline update on demand, bypassing the empty Update override.
    /// </summary>
    public void ForceUpdate() {
        base.Update();
    }
}
