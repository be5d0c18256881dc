// Stand-in for the Chronos plug-in's RigidbodyTimeline3D, with the game's own additions: records and replays a rigidbody's world pose and velocities, keeping the body kinematic while it replays.
using System;
using UnityEngine;

namespace Chronos
{
    public class RigidbodyTimeline3D : RecorderTimeline<Rigidbody, RigidbodyTimeline3D.Snapshot>
    {
        [Serializable]
        public struct Snapshot
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 velocity;
            public Vector3 angularVelocity;
        }

        // The body's own isKinematic, kept while replay forces it on.
        bool bodyIsKinematic;

        public RigidbodyTimeline3D(Timeline timeline, Rigidbody component) : base(timeline, component)
        {
            bodyIsKinematic = component.isKinematic;
        }

        public override bool IsRecording
        {
            get { return base.IsRecording; }
            set
            {
                if (value && !isRecording)
                    component.isKinematic = bodyIsKinematic;
                else if (!value && isRecording)
                    bodyIsKinematic = component.isKinematic;
                if (!value)
                    component.isKinematic = true;
                base.IsRecording = value;
            }
        }

        /// <summary>
        /// The body holds no velocities here, so they are measured from the last snapshot: the
        /// moved distance, and the turn (angle times axis, in radians), over the elapsed time.
        /// </summary>
        protected override Snapshot CopySnapshot()
        {
            Snapshot snapshot = new Snapshot { position = component.transform.position, rotation = component.transform.rotation };
            int last = Mathf.Min(times.Count, snapshots.Count) - 1;
            if (last >= 0 && timeline.time > times[last])
            {
                float elapsed = timeline.time - times[last];
                Quaternion turn = snapshot.rotation * Quaternion.Inverse(snapshots[last].rotation);
                if (turn.w < 0f)
                    turn = new Quaternion(-turn.x, -turn.y, -turn.z, -turn.w);
                snapshot.velocity = (snapshot.position - snapshots[last].position) / elapsed;
                snapshot.angularVelocity = new Vector3(turn.x, turn.y, turn.z) * (2f / elapsed);
            }
            return snapshot;
        }

        protected override void ApplySnapshot(Snapshot snapshot)
        {
            component.transform.position = snapshot.position;
            component.transform.rotation = snapshot.rotation;
        }

        protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t)
        {
            return new Snapshot
            {
                position = Vector3.Lerp(from.position, to.position, t),
                rotation = Quaternion.Lerp(from.rotation, to.rotation, t),
                velocity = Vector3.Lerp(from.velocity, to.velocity, t),
                angularVelocity = Vector3.Lerp(from.angularVelocity, to.angularVelocity, t)
            };
        }
    }
}
