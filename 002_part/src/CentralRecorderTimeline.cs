/*
 * Recorder for the TimelineController whose snapshots carry no data: applying does nothing, and
 * copying or blending returns a fresh default Snapshot. Record defers to the base recorder and
 * then logs the index and time of the newest recorded entry.
 */
using UnityEngine;
using Chronos;

public partial class CentralRecorderTimeline : RecorderTimeline<TimelineController, CentralRecorderTimeline.Snapshot> {

    public CentralRecorderTimeline(Timeline timeline, TimelineController component) : base(timeline, component) { }

    protected override void ApplySnapshot(Snapshot snapshot) {
    }

    protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t) {
        return new Snapshot();
    }

    protected override Snapshot CopySnapshot() {
        return new Snapshot();
    }

    protected override void Progress() {
        base.Progress();
    }

    public override void Record() {
        base.Record();
        // times.Count - 1 is the index of the entry the base Record call just added, so the log
        // shows that index and its timestamp.
        if (times.Count > 0) {
            Debug.Log("Central Recorder: Added snapshot at " + (times.Count - 1) + " - " + times[times.Count - 1]);
        }
    }
}
