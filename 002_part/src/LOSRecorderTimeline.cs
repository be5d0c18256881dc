/*
 * Records a LOSController's distance-adjust flag, inner and outer distances, and
 * distance-visibility flag. LerpSnapshots blends only the two distances. ApplySnapshot writes the
 * recorded distances when adjusting is on and otherwise resets them. Switching IsRecording also
 * enables or disables the component.
 */
using System.Collections.Generic;
using UnityEngine;
using Chronos;

public class LOSRecorderTimeline : RecorderTimeline<LOSController, LOSRecorderTimeline.Snapshot> {

    public struct Snapshot {
        public bool adjustLOS;

        public float innerLOS;
        public float outerLOS;

        public bool useDistanceVisibility;
    }

    public LOSRecorderTimeline(Timeline timeline, LOSController component) : base (timeline, component) { }

    public override bool IsRecording
    {
        get { return base.IsRecording; }
        // The component is enabled from the value read back after the base setter runs.
        set { base.IsRecording = value; component.enabled = IsRecording; }
    }

    protected override Snapshot CopySnapshot () {
        return new Snapshot () {
            adjustLOS = component.adjustLOS,
            innerLOS = component.InnerDist,
            outerLOS = component.OuterDist,
            useDistanceVisibility = component.GetDistanceBasedVisibilityActive()
        };
    }

    /// <summary>
    /// Both flags are taken from the earlier snapshot, so they change only when playback reaches
    /// the later one.
    /// </summary>
    protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t) {
        return new Snapshot() {
            adjustLOS = from.adjustLOS, 
            innerLOS = Mathf.Lerp(from.innerLOS, to.innerLOS, t),
            outerLOS = Mathf.Lerp(from.outerLOS, to.outerLOS, t),
            useDistanceVisibility = from.useDistanceVisibility
        };
    }

    protected override void ApplySnapshot(Snapshot snapshot) {
        component.adjustLOS = snapshot.adjustLOS;
        component.SetDistanceBasedVisibilityActive(snapshot.useDistanceVisibility);
        // The branch reads the adjustLOS value written just above, so it follows the snapshot.
        if (component.adjustLOS) {
            component.InnerDist = snapshot.innerLOS;
            component.OuterDist = snapshot.outerLOS;
        }
        else {
            component.ResetLOSDist();
        }
    }

    /// <summary>
    /// Clears and refills times and snapshots, treating a null list as empty, and can move the
    /// playback index to the end.
    /// </summary>
    public void ImportSnapshots(List<float> times, List<Snapshot> snapshots, bool setSnapshotToEnd = true) {
        this.times.Clear();
        this.snapshots.Clear();

        if (times != null)
            this.times.AddRange(times);

        if (snapshots != null)
            this.snapshots.AddRange(snapshots);

        if (setSnapshotToEnd)
            SetSnapshotIndexToEnd();
    }
}
