// Stand-in for the Chronos plug-in's RecorderTimeline, with the game's own additions: records a component's state into times/snapshots while recording, and replays it by interpolating the snapshots around the timeline's time, forward and backward.
using System.Collections.Generic;
using UnityEngine;

namespace Chronos
{
    public abstract class RecorderTimeline<TComponent, TSnapshot> : IRecorder
    {
        // Seconds of timeline time between two sampled snapshots while recording.
        const float RECORDING_INTERVAL = 0.5f;

        protected TComponent component;
        protected Timeline timeline;

        public List<float> times = new List<float>();
        public List<TSnapshot> snapshots = new List<TSnapshot>();

        protected bool isRecording;
        protected float recordingTimer;

        // The snapshot at or before the last replayed time.
        int snapshotIndex;
        float lastDirection;
        bool exhausted;

        protected RecorderTimeline(Timeline timeline, TComponent component)
        {
            this.timeline = timeline;
            this.component = component;
        }

        protected abstract TSnapshot CopySnapshot();
        protected abstract void ApplySnapshot(TSnapshot snapshot);
        protected abstract TSnapshot LerpSnapshots(TSnapshot from, TSnapshot to, float t);

        protected bool canReplay
        {
            get { return count > 0; }
        }

        int count
        {
            get { return Mathf.Min(times.Count, snapshots.Count); }
        }

        /// <summary>
        /// Starting to record samples at once, on the next tick forward; a replay after it starts
        /// with a direction change.
        /// </summary>
        public virtual bool IsRecording
        {
            get { return isRecording; }
            set
            {
                isRecording = value;
                recordingTimer = RECORDING_INTERVAL;
                lastDirection = 0f;
            }
        }

        /// <summary>
        /// Appends a snapshot at the timeline's time. Snapshots at or after that time are dropped
        /// first, and so are those older than the timeline's recordingDuration. Nothing is recorded
        /// unless recording.
        /// </summary>
        public virtual void Record()
        {
            if (!isRecording)
                return;

            float time = timeline.time;
            int n = count;
            while (n > 0 && times[n - 1] >= time)
                n--;
            times.RemoveRange(n, times.Count - n);
            snapshots.RemoveRange(n, snapshots.Count - n);

            times.Add(time);
            snapshots.Add(CopySnapshot());

            int old = 0;
            while (times[old] < time - timeline.recordingDuration)
                old++;
            times.RemoveRange(0, old);
            snapshots.RemoveRange(0, old);

            recordingTimer = 0f;
            snapshotIndex = times.Count - 1;
        }

        public virtual void Reset()
        {
            times.Clear();
            snapshots.Clear();
            snapshotIndex = 0;
            exhausted = false;
            recordingTimer = RECORDING_INTERVAL;
        }

        /// <summary>
        /// One tick: while recording and moving forward it samples every RECORDING_INTERVAL;
        /// otherwise, while the time moves, it replays, telling subclasses when the direction turns.
        /// </summary>
        protected virtual void Progress()
        {
            float timeScale = timeline.timeScale;
            if (isRecording && timeScale > 0f)
            {
                recordingTimer += Time.deltaTime * timeScale;
                if (recordingTimer >= RECORDING_INTERVAL)
                    Record();
                return;
            }
            if (timeScale == 0f)
                return;

            float direction = Mathf.Sign(timeScale);
            if (direction != lastDirection)
            {
                lastDirection = direction;
                if (direction > 0f)
                    PrepareForReplayForward();
                else
                    PrepareForRewind();
            }
            Replay();
        }

        void IRecorder.Progress()
        {
            Progress();
        }

        void IRecorder.ApplyRecordedState()
        {
            Replay();
        }

        /// <summary>
        /// Applies the state recorded at the timeline's time: the interpolation of the two
        /// snapshots around it, the first one before the start and the last one past the end.
        /// </summary>
        void Replay()
        {
            int n = count;
            if (n == 0)
                return;

            float time = timeline.time;
            snapshotIndex = Mathf.Clamp(snapshotIndex, 0, n - 1);
            while (snapshotIndex > 0 && times[snapshotIndex] > time)
                snapshotIndex--;
            while (snapshotIndex < n - 1 && times[snapshotIndex + 1] <= time)
                snapshotIndex++;

            if (time > times[n - 1])
            {
                ApplySnapshot(snapshots[n - 1]);
                if (!exhausted)
                {
                    exhausted = true;
                    OnExhaustReplay();
                }
                return;
            }

            exhausted = false;
            if (time <= times[snapshotIndex])
            {
                ApplySnapshot(snapshots[snapshotIndex]);
                return;
            }

            float from = times[snapshotIndex];
            float to = times[snapshotIndex + 1];
            ApplySnapshot(LerpSnapshots(snapshots[snapshotIndex], snapshots[snapshotIndex + 1], (time - from) / (to - from)));
        }

        protected virtual void OnExhaustReplay() { }

        protected virtual void PrepareForReplayForward() { }

        protected virtual void PrepareForRewind() { }

        /// <summary>
        /// Replaces all recorded data; a null list leaves that side empty.
        /// </summary>
        public void ImportSnapshots(List<float> times, List<TSnapshot> snapshots, bool setSnapshotToEnd = true)
        {
            this.times.Clear();
            this.snapshots.Clear();
            if (times != null)
                this.times.AddRange(times);
            if (snapshots != null)
                this.snapshots.AddRange(snapshots);
            if (setSnapshotToEnd)
                SetSnapshotIndexToEnd();
        }

        public void SetSnapshotIndexToEnd()
        {
            snapshotIndex = Mathf.Max(0, count - 1);
        }

        public void SetSnapshotIndexToStart()
        {
            snapshotIndex = 0;
        }
    }
}
