/*
 * Records the particle positions of a DynamicBone as fixed-point shorts, three per particle,
 * scaled by 1000 and truncated. ApplySnapshot restores them with Util.ShortsToVector3 and
 * LerpSnapshots blends them with Util.LerpShortTriplets. Switching IsRecording also sets the
 * component's own isRecording flag. ImportSnapshots replaces both the recorded times and the
 * snapshots.
 */
using System.Collections.Generic;
using UnityEngine;
using Chronos;
using Chronosight;

public class DynamicBoneRecorderTimeline : RecorderTimeline<DynamicBone, DynamicBoneRecorderTimeline.Snapshot> {

	/// <summary>
	/// Particle i uses indices i*3, i*3+1 and i*3+2 for x, y and z. A short holds up to 32767, so
	/// only coordinates within about ±32.767 fit.
	/// </summary>
	public struct Snapshot {
		public short[] positionShorts;
	}

	public override bool IsRecording {
		get { return base.IsRecording; }
		set { base.IsRecording = value; component.isRecording = value; }
	}

	public DynamicBoneRecorderTimeline(Timeline timeline, DynamicBone component) : base (timeline, component) { }

	protected override Snapshot CopySnapshot () {
		Snapshot snapshot = new Snapshot();

		// The array is sized from the particle count at capture time.
		snapshot.positionShorts = new short[component.m_Particles.Count*3];

		for (int i = 0; i < component.m_Particles.Count; i++)
		{
			// For example, x = 1.2345 is stored as 1234; the cast truncates toward zero.
			snapshot.positionShorts[i*3  ] = (short)(component.m_Particles[i].m_Position.x*1000f);
			snapshot.positionShorts[i*3+1] = (short)(component.m_Particles[i].m_Position.y*1000f);
			snapshot.positionShorts[i*3+2] = (short)(component.m_Particles[i].m_Position.z*1000f);
		}

		return snapshot;
	}

	protected override void ApplySnapshot (Snapshot s) {
		for (int i = 0; i < component.m_Particles.Count; i++)
		{
			// A snapshot with no array leaves every particle untouched.
			if (s.positionShorts != null)
			{
				if (s.positionShorts.Length < i * 3 + 2)
				{
					Debug.LogError("Position shorts is too small: " + s.positionShorts.Length + " vs index " + (i * 3 + 2));
					return;
				}

				component.m_Particles[i].m_Position = Util.ShortsToVector3(s.positionShorts[i * 3], s.positionShorts[i * 3 + 1], s.positionShorts[i * 3 + 2]);

			}
		}
	}

	protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t) {
		Snapshot snapshot = new Snapshot();

		// A snapshot with no data is returned as is instead of being blended.
		if (from.positionShorts == null) return from;

		snapshot.positionShorts = new short[from.positionShorts.Length];

		// The loop runs over the component's current particle count, not the length of the stored
		// arrays.
		for (int i = 0; i < component.m_Particles.Count; i ++)
		{
			if (from.positionShorts != null)
			{
				short[] interpolated = Util.LerpShortTriplets(from.positionShorts[i * 3], from.positionShorts[i * 3 + 1], from.positionShorts[i * 3 + 2],
					to.positionShorts[i * 3], to.positionShorts[i * 3 + 1], to.positionShorts[i * 3 + 2], t);
				snapshot.positionShorts[i * 3] = interpolated[0];
				snapshot.positionShorts[i * 3 + 1] = interpolated[1];
				snapshot.positionShorts[i * 3 + 2] = interpolated[2];
			}
		}

		return snapshot;
	}

	/// <summary>
	/// Both lists are cleared first, and a null argument leaves that list empty. times[k] pairs
	/// with snapshots[k]. With setSnapshotToEnd, the playback index is moved to the last entry.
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
