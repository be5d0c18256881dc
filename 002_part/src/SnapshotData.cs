/*
 * Holds a timeline's recorded snapshots: one shared list of times plus lists of rigidbody,
 * transform, animator, facing, footprint, line-of-sight and dynamic bone snapshots. The Timeline
 * constructor takes the times from the rigidbody recording when there is one, otherwise from the
 * transform recording. It fills only the lists whose recorder exists. The copy constructor turns
 * any missing list into an empty one, so a copy has no null lists.
 */
using Chronos;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SnapshotData
{
    [SerializeField]
    public List<float> times;
    [SerializeField]
    public List<Chronos.RigidbodyTimeline3D.Snapshot> rigidbodySnapshots;
    [SerializeField]
    public List<AnimatorRecorderTimeline.Snapshot> animatorSnapshots;
    [SerializeField]
    public List<Chronos.TransformTimeline.Snapshot> transformSnapshots;
    [SerializeField]
    public List<ActorFacingRecorderTimeline.Snapshot> actorFacingSnapshots;
    [SerializeField]
    public List<ActorFootprintRecorderTimeline.Snapshot> actorFootprintSnapshots;
    [SerializeField]
    public List<LOSRecorderTimeline.Snapshot> losSnapshots;
    [SerializeField]
    public List<DynamicBoneRecorderTimeline.Snapshot> dynamicBoneSnapshots;

    /// <summary>
    /// Every list starts empty here, so none of them is null.
    /// </summary>
    public SnapshotData()
    {
        this.times = new List<float>();
        this.rigidbodySnapshots = new List<Chronos.RigidbodyTimeline3D.Snapshot>();
        this.animatorSnapshots = new List<AnimatorRecorderTimeline.Snapshot>();
        this.transformSnapshots = new List<Chronos.TransformTimeline.Snapshot>();
        this.actorFacingSnapshots = new List<ActorFacingRecorderTimeline.Snapshot>();
        this.actorFootprintSnapshots = new List<ActorFootprintRecorderTimeline.Snapshot>();
        this.losSnapshots = new List<LOSRecorderTimeline.Snapshot>();
        this.dynamicBoneSnapshots = new List<DynamicBoneRecorderTimeline.Snapshot>();
    }

    /// <summary>
    /// Lists whose recorder is null on the timeline stay null here. When neither rigidbody nor
    /// transform exists, times stays empty.
    /// </summary>
    public SnapshotData(Timeline timeline)
    {
        this.times = new List<float>();

        // Rigidbody takes precedence: when it exists, the transform recording is not read and
        // transformSnapshots stays null.
        if (timeline.rigidbody != null)
        {
            this.times.AddRange(timeline.rigidbody.times);
            this.rigidbodySnapshots = new List<Chronos.RigidbodyTimeline3D.Snapshot>();
            this.rigidbodySnapshots.AddRange(timeline.rigidbody.snapshots);
        }
        else if (timeline.transform != null)
        {
            this.times.AddRange(timeline.transform.times);
            this.transformSnapshots = new List<Chronos.TransformTimeline.Snapshot>();
            this.transformSnapshots.AddRange(timeline.transform.snapshots);
        }

        if (timeline.animatorRecorder != null)
        {
            this.animatorSnapshots = new List<AnimatorRecorderTimeline.Snapshot>();
            this.animatorSnapshots.AddRange(timeline.animatorRecorder.snapshots);
        }

        if (timeline.actorFacingRecorder != null)
        {
            this.actorFacingSnapshots = new List<ActorFacingRecorderTimeline.Snapshot>();
            this.actorFacingSnapshots.AddRange(timeline.actorFacingRecorder.snapshots);
        }

        if (timeline.actorFootprintRecorder != null)
        {
            this.actorFootprintSnapshots = new List<ActorFootprintRecorderTimeline.Snapshot>();
            this.actorFootprintSnapshots.AddRange(timeline.actorFootprintRecorder.snapshots);
        }

        if (timeline.losRecorder != null)
        {
            this.losSnapshots = new List<LOSRecorderTimeline.Snapshot>();
            this.losSnapshots.AddRange(timeline.losRecorder.snapshots);
        }

        if (timeline.dynamicBoneRecorder != null)
        {
            this.dynamicBoneSnapshots = new List<DynamicBoneRecorderTimeline.Snapshot>();
            this.dynamicBoneSnapshots.AddRange(timeline.dynamicBoneRecorder.snapshots);
        }
    }

    /// <summary>
    /// times is read without a null check, unlike the snapshot lists, so the source must have a
    /// times list.
    /// </summary>
    public SnapshotData(SnapshotData data)
    {
        this.times = new List<float>();
        this.times.AddRange(data.times);

        this.rigidbodySnapshots = new List<Chronos.RigidbodyTimeline3D.Snapshot>();
        if (data.rigidbodySnapshots != null)
            this.rigidbodySnapshots.AddRange(data.rigidbodySnapshots);

        this.transformSnapshots = new List<Chronos.TransformTimeline.Snapshot>();
        if (data.transformSnapshots != null)
            this.transformSnapshots.AddRange(data.transformSnapshots);

        this.animatorSnapshots = new List<AnimatorRecorderTimeline.Snapshot>();
        if (data.animatorSnapshots != null)
            this.animatorSnapshots.AddRange(data.animatorSnapshots);

        this.actorFacingSnapshots = new List<ActorFacingRecorderTimeline.Snapshot>();
        if (data.actorFacingSnapshots != null)
            this.actorFacingSnapshots.AddRange(data.actorFacingSnapshots);

        this.actorFootprintSnapshots = new List<ActorFootprintRecorderTimeline.Snapshot>();
        if (data.actorFootprintSnapshots != null)
            this.actorFootprintSnapshots.AddRange(data.actorFootprintSnapshots);

        this.losSnapshots = new List<LOSRecorderTimeline.Snapshot>();
        if (data.losSnapshots != null)
            this.losSnapshots.AddRange(data.losSnapshots);

        this.dynamicBoneSnapshots = new List<DynamicBoneRecorderTimeline.Snapshot>();
        if (data.dynamicBoneSnapshots != null)
            this.dynamicBoneSnapshots.AddRange(data.dynamicBoneSnapshots);
    }
}
