/*
 * Declares the snapshot layout for recording an AnimSimulator: state and transition entries, bool,
 * int and float parameters keyed by name hash, and layer blend weights. In editing mode the
 * IsRecording setter ties the component's enabled flag to recording. ImportSnapshots replaces the
 * stored times and snapshots.
 */
using Chronos;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorRecorderTimeline : RecorderTimeline<AnimSimulator, AnimatorRecorderTimeline.Snapshot>
{
    public struct Snapshot
    {
        public SnapshotElement[] elements;
        public SnapshotParameter<bool>[] boolParameters;
        public SnapshotParameter<int>[] intParameters;
        public SnapshotParameter<float>[] floatParameters;

        public float[] layerBlend;
    }

    /// <summary>
    /// Holds current and next states by name hash with their normalized times, plus the
    /// transition's timing.
    /// </summary>
    public struct SnapshotElement
    {
        public int index;

        public int currentStateNameHash;
        public float currentStateNormalizedTime;

        public int nextStateNameHash;
        public float nextStateNormalizedTime;

        public float transitionNormalizedTime;
        public float transitionDuration;
        public bool transitionIsFixedTime;
    }

    /// <summary>
    /// A name hash paired with a value, so one struct serves the bool, int and float parameter
    /// arrays.
    /// </summary>
    public struct SnapshotParameter<T>
    {
        public int nameHash;
        public T value;
    }

    public bool isPresentDay;

    public AnimatorRecorderTimeline(Timeline timeline, AnimSimulator component) : base(timeline, component) { }

    /// <summary>
    /// Only in editing mode, and only with a component present, does the component's enabled flag
    /// follow recording. Gameplay leaves the component as it is.
    /// </summary>
    public override bool IsRecording
    {
        get
        {
            return base.IsRecording;
        }

        set
        {
            base.IsRecording = value;

            if (GameManager.Mode == GameMode.Editing && component != null)
            {
                component.enabled = isRecording;
            }
        }
    }

    public void UpdateComponentEnabledState()
    {
    }

    protected override Snapshot CopySnapshot()
    {
        Snapshot newSnapshot = new Snapshot();

        if (component == null)
        {
            return newSnapshot;
        }

        return newSnapshot;
    }


    protected override void ApplySnapshot(Snapshot snapshot)
    {
        if (component == null)
        {
            return;
        }
    }

    protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t)
    {
        Snapshot newSnapshot = new Snapshot();

        if (component == null)
        {
            return newSnapshot;
        }


        return newSnapshot;
    }

    /// <summary>
    /// Returns false when the two states differ or fromCurTime is exactly 0. The same hash at 0.4
    /// returns true; the same hash at 0 returns false.
    /// </summary>
    protected bool ShouldLerpSnapshotElement(int fromNameHash, int toNameHash, float fromCurTime)
    {
        if(fromNameHash != toNameHash) {
            return false;
        }
        if(fromCurTime == 0) {
            return false;
        }

        return true;
    }

    public override void Reset()
    {
        base.Reset();
    }

    /// <summary>
    /// Both lists are cleared even for null arguments, and the given elements are copied in. With
    /// setSnapshotToEnd true, the index moves to the last snapshot.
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
