/*
 * Records and replays an actor's head rotation on a recorder timeline. Each snapshot stores the
 * head transform's local rotation, and replay blends two snapshots with Quaternion.Lerp before
 * passing the result to the controller's ApplyHeadRotation. ImportSnapshots replaces the stored
 * data wholesale.
 */
using Chronos;
using System.Collections.Generic;
using UnityEngine;

public class ActorFacingRecorderTimeline : RecorderTimeline<ActorFacingController, ActorFacingRecorderTimeline.Snapshot>
{

    public struct Snapshot
    {
        public Quaternion headRotation;
    }

    public override bool IsRecording
    {
        get
        {
            return base.IsRecording;
        }

        set
        {
            base.IsRecording = value;
        }
    }

    public ActorFacingRecorderTimeline(Timeline timeline, ActorFacingController component) : base(timeline, component) { }

    /// <summary>
    /// Quaternion.Lerp clamps t to 0..1, so t = 0.5 gives the rotation halfway between the two
    /// recorded head rotations, and t = 2 gives the 'to' rotation.
    /// </summary>
    protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t)
    {
        return new Snapshot
        {
            headRotation = Quaternion.Lerp(from.headRotation, to.headRotation, t)
        };
    }

    protected override Snapshot CopySnapshot()
    {
        return new Snapshot
        {
            headRotation = component.headTransform.localRotation
        };
    }

    protected override void ApplySnapshot(Snapshot snapshot)
    {
        component.ApplyHeadRotation(snapshot.headRotation);
    }

    /// <summary>
    /// Both lists are cleared even when an argument is null, so passing null empties that list. The
    /// elements are copied into the timeline's own lists rather than kept by reference. With
    /// setSnapshotToEnd left true, the playback index moves to the last snapshot.
    /// </summary>
    public void ImportSnapshots(List<float> times, List<Snapshot> snapshots, bool setSnapshotToEnd = true)
    {
        this.times.Clear();
        this.snapshots.Clear();

        if (times != null)
        {
            this.times.AddRange(times);
        }

        if (snapshots != null)
        {
            this.snapshots.AddRange(snapshots);
        }

        if (setSnapshotToEnd)
        {
            SetSnapshotIndexToEnd();
        }
    }
}
