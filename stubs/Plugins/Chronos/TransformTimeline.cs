// Stand-in for the Chronos plug-in's TransformTimeline, with the game's own additions: records and replays a transform's world position and rotation.
using System;
using UnityEngine;

namespace Chronos
{
    public class TransformTimeline : RecorderTimeline<Transform, TransformTimeline.Snapshot>
    {
        [Serializable]
        public struct Snapshot
        {
            public Vector3 position;
            public Quaternion rotation;
        }

        public TransformTimeline(Timeline timeline, Transform component) : base(timeline, component) { }

        protected override Snapshot CopySnapshot()
        {
            return new Snapshot { position = component.position, rotation = component.rotation };
        }

        protected override void ApplySnapshot(Snapshot snapshot)
        {
            component.position = snapshot.position;
            component.rotation = snapshot.rotation;
        }

        protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t)
        {
            return new Snapshot
            {
                position = Vector3.Lerp(from.position, to.position, t),
                rotation = Quaternion.Lerp(from.rotation, to.rotation, t)
            };
        }
    }
}
