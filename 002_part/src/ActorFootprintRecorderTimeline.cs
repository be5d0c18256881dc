/*
 * Records which footprints are active and where, and replays that layout onto the controller's
 * pool of footprint objects. CopySnapshot stores each active footprint's world position and local
 * Y angle. ApplySnapshot places and shows the first pooled objects at those poses and hides the
 * rest. Snapshots are never blended. ImportSnapshots loads recorded data and then sizes the pool
 * to the largest snapshot, allowing spawning only while it does so.
 */
using Chronos;
using System.Collections.Generic;
using UnityEngine;

public class ActorFootprintRecorderTimeline : RecorderTimeline<ActorFootprintController, ActorFootprintRecorderTimeline.Snapshot>
{
    public struct Snapshot
    {
        public SnapshotElement[] elements;
    }

    public struct SnapshotElement
    {
        public Vector3 position;
        public float yAngle;
        public float alpha;
    }

    public bool isPresentDay;

    public ActorFootprintRecorderTimeline(Timeline timeline, ActorFootprintController component) : base(timeline, component)
    {}

    protected override Snapshot CopySnapshot()
    {
        Snapshot newSnapshot = new Snapshot();
        var footprints = component.ActiveFootprints;
        newSnapshot.elements = new SnapshotElement[footprints.Count];
        for (int i = 0; i < footprints.Count; i++)
        {
            newSnapshot.elements[i] = new SnapshotElement();
            newSnapshot.elements[i].position = footprints[i]._object.transform.position;
            newSnapshot.elements[i].yAngle = footprints[i]._object.transform.localEulerAngles.y;
        }

        return newSnapshot;
    }

    /// <summary>
    /// The earlier snapshot is returned whatever t is, so footprints jump between recorded layouts
    /// instead of moving smoothly.
    /// </summary>
    protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t)
    {
        return from;
    }

    /// <summary>
    /// Walks the whole pool, not only the active list. With 5 pooled objects and a 3-element
    /// snapshot, objects 0 to 2 are placed, tilted to a fixed 90° on X and shown, while 3 and 4 are
    /// hidden. If the pool is smaller than the snapshot, the extra elements are not shown.
    /// </summary>
    protected override void ApplySnapshot(Snapshot snapshot)
    {
        for (int i = 0; i < component.footprints.Count; i++)
        {
            if (i < snapshot.elements.Length)
            {
                component.footprints[i]._object.transform.position = snapshot.elements[i].position;
                component.footprints[i]._object.transform.localEulerAngles = new Vector3(90f, snapshot.elements[i].yAngle, 0f);
                component.footprints[i]._object.SetActive(true);
            }
            else
            {
                component.footprints[i]._object.SetActive(false);
            }
        }
    }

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

        // Largest element count over the imported snapshots. It stays 0 when snapshots is null or
        // empty.
        int maxSnapshotElements = 0;
        for (int i = 0; snapshots != null && i < snapshots.Count; i++)
        {
            if (snapshots[i].elements.Length > maxSnapshotElements)
            {
                maxSnapshotElements = snapshots[i].elements.Length;
            }
        }

        // allowSpawning is true only for the duration of GenerateFootprintPool and is left false
        // afterwards, whatever it was before.
        component.allowSpawning = true;
        component.GenerateFootprintPool(maxSnapshotElements);
        component.allowSpawning = false;
    }

    /// <summary>
    /// Acts only when isPresentDay is set, and then reads entry index 1 of the list, so the list
    /// needs at least two entries in that case.
    /// </summary>
    public void SetUpForPresent(List<SnapshotData> snapshotDatas)
    {
        if(isPresentDay)
        {
            ImportSnapshots(snapshotDatas[1].times, snapshotDatas[1].actorFootprintSnapshots);
        }
    }

    /// <summary>
    /// After the base reset, the controller's footprints are also cleared.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        component.ClearFootprints();
    }

    /// <summary>
    /// The controller is enabled exactly while this timeline records and disabled otherwise.
    /// </summary>
    public void UpdateComponentEnabledState()
    {
        component.enabled = isRecording;
    }
}
