// Stand-in for the Chronos plug-in's Timeline, with the game's own additions: a time advanced under a clock (scale, pause, rewind), the recorders it creates for the components it finds, recording versus replaying by TimelineState, and the snapshot sets (one per schedule, set 0 being the alibi).
using System.Collections.Generic;
using UnityEngine;

namespace Chronos
{
    public class Timeline : MonoBehaviour
    {
        public enum State { Normal, Paused, Rewinding }

        public TimelineMode mode = TimelineMode.Global;
        public string globalClockKey = "Root";
        public float recordingDuration = 30f;
        public bool allowRecording = true;

        public List<Timeline> otherTimelinesToAffect = new List<Timeline>();
        public List<SnapshotData> snapshotDataList = new List<SnapshotData>();

        public RigidbodyTimeline3D rigidbody;
        public new TransformTimeline transform;
        public ParticleSystemTimeline particleSystem;
        public AnimatorRecorderTimeline animatorRecorder;
        public SimpleAnimationTimeline simpleAnimationRecorder;
        public ActorFacingRecorderTimeline actorFacingRecorder;
        public ActorFootprintRecorderTimeline actorFootprintRecorder;
        public LOSRecorderTimeline losRecorder;
        public DynamicBoneRecorderTimeline dynamicBoneRecorder;

        // Every recorder of this timeline.
        public List<IRecorder> components = new List<IRecorder>();

        readonly Clock localClock = new Clock();
        TimelineState state = TimelineState.Inactive;
        int activeSnapshotIndex;
        float assignedTotalTime;

        public float time { get; set; }
        /// <summary>
        /// The clock's speed, 0 while it is paused, read at once: a timeline that nothing updates
        /// (the player's) still shows it.
        /// </summary>
        public float timeScale
        {
            get { return clock.paused ? 0f : clock.localTimeScale; }
        }
        /// <summary>
        /// The clock's pause, however it was set: the controller also unpauses the clock by giving
        /// it a speed.
        /// </summary>
        public bool isPaused
        {
            get { return clock.paused; }
        }
        /// <summary>
        /// Set by a seek to either end (a restart among them) and held until the next Update is
        /// done, so what the seek sets off can be told apart.
        /// </summary>
        public bool IsStartingOrEnding { get; private set; }

        public bool isRecording
        {
            get { return state == TimelineState.Recording && allowRecording; }
        }

        public Clock clock
        {
            get { return mode == TimelineMode.Global ? Timekeeper.instance.Clock(globalClockKey) : localClock; }
        }

        /// <summary>
        /// Rewinding whenever the clock runs backward, even while paused.
        /// </summary>
        public State timelineState
        {
            get
            {
                if (clock.localTimeScale < 0f)
                    return State.Rewinding;
                return timeScale == 0f ? State.Paused : State.Normal;
            }
        }

        protected virtual IRecorder recorder
        {
            get { return rigidbody != null ? (IRecorder)rigidbody : transform; }
        }

        public virtual bool canReplay
        {
            get { return snapshotTimes != null && snapshotTimes.Count > 0; }
        }

        /// <summary>
        /// The recorded span, the last time of the main recorder; the value set stands until
        /// something is recorded.
        /// </summary>
        public virtual float totalTime
        {
            get
            {
                List<float> times = snapshotTimes;
                return times != null && times.Count > 0 ? times[times.Count - 1] : assignedTotalTime;
            }
            set { assignedTotalTime = value; }
        }

        public virtual List<float> snapshotTimes
        {
            get
            {
                if (rigidbody != null)
                    return rigidbody.times;
                return transform != null ? transform.times : null;
            }
        }

        void Awake()
        {
            CacheComponents();
        }

        /// <summary>
        /// Creates a recorder for each recordable component found: the rigidbody, else the
        /// transform, on this object, and the game's components on it or its children.
        /// </summary>
        public virtual void CacheComponents()
        {
            components.Clear();

            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null)
                components.Add(rigidbody = new RigidbodyTimeline3D(this, body));
            else
                components.Add(transform = new TransformTimeline(this, gameObject.transform));

            ParticleSystem particles = GetComponent<ParticleSystem>();
            if (particles != null)
                particleSystem = new ParticleSystemTimeline(particles);

            AnimSimulator animSimulator = GetComponentInChildren<AnimSimulator>();
            if (animSimulator != null)
                components.Add(animatorRecorder = new AnimatorRecorderTimeline(this, animSimulator));

            SimpleAnimation simpleAnimation = GetComponentInChildren<SimpleAnimation>();
            if (simpleAnimation != null)
            {
                components.Add(simpleAnimationRecorder = new SimpleAnimationTimeline(this, simpleAnimation));
                simpleAnimationRecorder.isRecordableObject = GetComponent<RecordableObjectController>() != null;
            }

            ActorFacingController facing = GetComponentInChildren<ActorFacingController>();
            if (facing != null)
                components.Add(actorFacingRecorder = new ActorFacingRecorderTimeline(this, facing));

            ActorFootprintController footprints = GetComponentInChildren<ActorFootprintController>();
            if (footprints != null)
                components.Add(actorFootprintRecorder = new ActorFootprintRecorderTimeline(this, footprints));

            LOSController los = GetComponentInChildren<LOSController>();
            if (los != null)
                components.Add(losRecorder = new LOSRecorderTimeline(this, los));

            DynamicBone bone = GetComponentInChildren<DynamicBone>();
            if (bone != null)
                components.Add(dynamicBoneRecorder = new DynamicBoneRecorderTimeline(this, bone));

            UpdateRecordingState(false);
        }

        /// <summary>
        /// Advances the time by the frame's delta at the clock's scale, never below 0, then records
        /// or replays each recorder.
        /// </summary>
        protected virtual void Update()
        {
            time = Mathf.Max(0f, time + Time.deltaTime * timeScale);
            for (int i = 0; i < components.Count; i++)
            {
                components[i].Progress();
            }
            IsStartingOrEnding = false;
        }

        /// <summary>
        /// The scale is read from the clock whenever it is asked for, so there is nothing to keep.
        /// </summary>
        public virtual void UpdateTimescale()
        {
        }

        /// <summary>
        /// Jumps to the time and applies the recorded state there at once; speed is for the
        /// subclasses that ease toward it.
        /// </summary>
        public virtual void SkipToRealTime(float realTime, float speed = 0f)
        {
            time = realTime;
            if (realTime <= 0f || realTime >= totalTime)
                IsStartingOrEnding = true;
            ApplyRecordedState();
        }

        public void Restart()
        {
            SkipToRealTime(0f);
        }

        public virtual void SetTimelineState(TimelineState state)
        {
            bool wasRecording = isRecording;
            this.state = state;
            UpdateRecordingState(wasRecording);
        }

        public virtual void SetPauseState(bool isPaused)
        {
            if (mode == TimelineMode.Local)
                localClock.paused = isPaused;
            if (simpleAnimationRecorder != null)
                simpleAnimationRecorder.HandlePauseStateChange(isPaused);
        }

        public void AllowRecording(bool allow)
        {
            bool wasRecording = isRecording;
            allowRecording = allow;
            UpdateRecordingState(wasRecording);
        }

        public virtual void ResetRecording()
        {
            for (int i = 0; i < components.Count; i++)
            {
                components[i].Reset();
            }
        }

        /// <summary>
        /// Recorders record only while this timeline records. When recording stops past the last
        /// snapshot, a last one is taken there; what was recorded is kept in the active snapshot set.
        /// </summary>
        void UpdateRecordingState(bool wasRecording)
        {
            if (wasRecording && !isRecording)
            {
                List<float> recorded = snapshotTimes;
                bool pastLast = recorded == null || recorded.Count == 0 || time > recorded[recorded.Count - 1];
                for (int i = 0; pastLast && i < components.Count; i++)
                {
                    components[i].Record();
                }
                if (activeSnapshotIndex < snapshotDataList.Count)
                    snapshotDataList[activeSnapshotIndex] = new SnapshotData(this);
            }

            for (int i = 0; i < components.Count; i++)
            {
                components[i].IsRecording = isRecording;
            }
            if (animatorRecorder != null)
                animatorRecorder.UpdateComponentEnabledState();
            if (simpleAnimationRecorder != null)
                simpleAnimationRecorder.UpdateComponentEnabledState();
            if (actorFootprintRecorder != null)
                actorFootprintRecorder.UpdateComponentEnabledState();
        }

        void ApplyRecordedState()
        {
            for (int i = 0; i < components.Count; i++)
            {
                components[i].ApplyRecordedState();
            }
        }

        // Snapshot sets ----

        public void AddNewSnapshotData()
        {
            snapshotDataList.Add(new SnapshotData());
        }

        /// <summary>
        /// Loads set index into every recorder and applies it at the current time. A recording in
        /// progress is first kept in the set that was active.
        /// </summary>
        public void SetSnapshotDataActive(int index)
        {
            if (isRecording && activeSnapshotIndex < snapshotDataList.Count)
                snapshotDataList[activeSnapshotIndex] = new SnapshotData(this);
            LoadSnapshotData(index);
        }

        void LoadSnapshotData(int index)
        {
            activeSnapshotIndex = index;
            SnapshotData data = snapshotDataList[index];

            if (rigidbody != null)
                rigidbody.ImportSnapshots(data.times, data.rigidbodySnapshots);
            else if (transform != null)
                transform.ImportSnapshots(data.times, data.transformSnapshots);
            if (animatorRecorder != null)
                animatorRecorder.ImportSnapshots(data.times, data.animatorSnapshots);
            if (simpleAnimationRecorder != null && data.animatorSnapshots != null)
                simpleAnimationRecorder.ImportSnapshotsFromAnimator(data.times, data.animatorSnapshots);
            if (actorFacingRecorder != null)
                actorFacingRecorder.ImportSnapshots(data.times, data.actorFacingSnapshots);
            if (actorFootprintRecorder != null)
            {
                actorFootprintRecorder.ImportSnapshots(data.times, data.actorFootprintSnapshots);
                actorFootprintRecorder.SetUpForPresent(snapshotDataList);
            }
            if (losRecorder != null)
                losRecorder.ImportSnapshots(data.times, data.losSnapshots);
            if (dynamicBoneRecorder != null)
                dynamicBoneRecorder.ImportSnapshots(data.times, data.dynamicBoneSnapshots);

            ApplyRecordedState();
        }

        /// <summary>
        /// The alibi is set 0, the one gameplay shows for the first schedule.
        /// </summary>
        public void SetAlibiSnapshotDataActive()
        {
            SetSnapshotDataActive(0);
        }

        /// <summary>
        /// Replaces the alibi's snapshots between the two times with set index's, reloading the
        /// alibi if it is the active set.
        /// </summary>
        public void MergeSnapshotsToAlibi(int index, float firstTime, float lastTime)
        {
            CopySnapshots(snapshotDataList[index], snapshotDataList[0], firstTime, lastTime);
            if (activeSnapshotIndex == 0)
                LoadSnapshotData(0);
        }

        /// <summary>
        /// Swaps two sets, as their schedules swap; the active set stays the same data.
        /// </summary>
        public void ShiftSnapshotIndex(int curIndex, int nextIndex)
        {
            SnapshotData cur = snapshotDataList[curIndex];
            snapshotDataList[curIndex] = snapshotDataList[nextIndex];
            snapshotDataList[nextIndex] = cur;

            if (activeSnapshotIndex == curIndex)
                activeSnapshotIndex = nextIndex;
            else if (activeSnapshotIndex == nextIndex)
                activeSnapshotIndex = curIndex;
        }

        /// <summary>
        /// Keeps into's snapshots before start and after end and puts from's snapshots within
        /// [start, end] between them, for every list; returns into.
        /// </summary>
        public SnapshotData CopySnapshots(SnapshotData from, SnapshotData into, float start, float end)
        {
            List<float> times = Splice(from, from.times, into, into.times, start, end);
            into.rigidbodySnapshots = Splice(from, from.rigidbodySnapshots, into, into.rigidbodySnapshots, start, end);
            into.animatorSnapshots = Splice(from, from.animatorSnapshots, into, into.animatorSnapshots, start, end);
            into.transformSnapshots = Splice(from, from.transformSnapshots, into, into.transformSnapshots, start, end);
            into.actorFacingSnapshots = Splice(from, from.actorFacingSnapshots, into, into.actorFacingSnapshots, start, end);
            into.actorFootprintSnapshots = Splice(from, from.actorFootprintSnapshots, into, into.actorFootprintSnapshots, start, end);
            into.losSnapshots = Splice(from, from.losSnapshots, into, into.losSnapshots, start, end);
            into.dynamicBoneSnapshots = Splice(from, from.dynamicBoneSnapshots, into, into.dynamicBoneSnapshots, start, end);
            into.times = times;
            return into;
        }

        static List<T> Splice<T>(SnapshotData from, List<T> fromList, SnapshotData into, List<T> intoList, float start, float end)
        {
            if (fromList == null && intoList == null)
                return null;

            List<T> result = new List<T>();
            int intoCount = intoList == null ? 0 : Mathf.Min(intoList.Count, into.times.Count);
            int fromCount = fromList == null ? 0 : Mathf.Min(fromList.Count, from.times.Count);
            for (int i = 0; i < intoCount && into.times[i] < start; i++)
                result.Add(intoList[i]);
            for (int i = 0; i < fromCount; i++)
            {
                if (from.times[i] >= start && from.times[i] <= end)
                    result.Add(fromList[i]);
            }
            for (int i = 0; i < intoCount; i++)
            {
                if (into.times[i] > end)
                    result.Add(intoList[i]);
            }
            return result;
        }

        /// <summary>
        /// Replaces every set and loads set 0.
        /// </summary>
        public void ImportSnapshots(List<SnapshotData> snapshotDataList)
        {
            this.snapshotDataList = snapshotDataList;
            activeSnapshotIndex = 0;
            if (snapshotDataList.Count > 0)
                LoadSnapshotData(0);
        }
    }
}
