using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Recording and replay in the editor, the snapshot sets of the schedules, and the recording files.</summary>
public class RecordingTests
{
	[Fact]
	public void ReplaysTheRecordedMotionForwardAndBackward()
	{
		RecordableActor guard = TimelineScene.Editor();
		RecordingPanel recording = Game.Panel<RecordingPanel>(PanelGroupType.Editing, "recording");
		var times = new List<float>();
		var positions = new List<Vector3>();
		recording.OnRecord();
		for (int i = 0; i < 120; i++)
		{
			EngineLoop.Step(1f / 30f);
			times.Add(guard.time.time);
			positions.Add(guard.transform.position);
		}
		recording.OnReplay();
		Assert.Equal(Vector3.zero, guard.transform.position);

		TimelinePanel panel = Game.Panel<TimelinePanel>(PanelGroupType.Editing, "timeline");
		panel.OnPlay();
		Follows(guard, times, positions);
		Assert.True(guard.transform.position.x > 3f);
		panel.OnRewind();
		Follows(guard, times, positions);
		Assert.True(guard.transform.position.x < 1f);
	}

	/// <summary>For 100 frames the guard stands where it stood when recorded at the same time (within a frame's walk).</summary>
	static void Follows(RecordableActor guard, List<float> times, List<Vector3> positions)
	{
		for (int frame = 0; frame < 100; frame++)
		{
			EngineLoop.Step(1f / 30f);
			int nearest = 0;
			for (int i = 1; i < times.Count; i++)
				if (Mathf.Abs(times[i] - guard.time.time) < Mathf.Abs(times[nearest] - guard.time.time)) nearest = i;
			Assert.True(Vector3.Distance(positions[nearest], guard.transform.position) < 0.1f, guard.time.time + ": " + guard.transform.position + " recorded " + positions[nearest]);
		}
	}

	[Fact]
	public void EachSchedulesSnapshotSetReplaysItsOwnMotion()
	{
		RecordableActor guard = TimelineScene.Editor();
		TimelineScene.Record(4f);
		RecordingPanel recording = Game.Panel<RecordingPanel>(PanelGroupType.Editing, "recording");
		recording.OnEdit();
		ActorScheduleController schedules = guard.scheduleController;
		schedules.AddNewSchedule();
		schedules.scheduleDataList[1].AddActionGroupToData(1f, 9f, 1).actions[0].waypointIndex = 2;
		schedules.SetIndex(1);
		TimelineScene.Record(4f);

		TimelineController tc = Game.gm.timelineController;
		schedules.SetIndex(0);
		tc.SetTime(3f);
		Assert.True(guard.transform.position.x > 2f && Mathf.Abs(guard.transform.position.z) < 0.01f, guard.transform.position.ToString());
		schedules.SetIndex(1);
		tc.SetTime(3.5f);
		Assert.True(guard.transform.position.z > 2f && Mathf.Abs(guard.transform.position.x) < 0.01f, guard.transform.position.ToString());
	}

	[Fact]
	public void MergingAWitnessedGroupCopiesOnlyItsSpanOfSnapshotsIntoTheAlibi()
	{
		RecordableActor guard = null;
		Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			TimelineScene.Build();
			guard = TimelineScene.Actor("Guard", Vector3.zero, Vector3.right);
			List<ScheduleData> schedules = guard.GetComponent<ActorScheduleController>().scheduleDataList;
			schedules.Add(new ScheduleData(1) { actorID = "Guard", scheduleID = "Seen" });
			schedules[1].AddStartActionGroupToData();
			guard.time.AddNewSnapshotData();
			// Both schedules walk, stroll and rest; recorded along x in the first, along z in the second.
			for (int s = 0; s < 2; s++)
			{
				schedules[s].AddActionGroupToData(1f, 2f, 1).id = "Walk";
				schedules[s].AddActionGroupToData(2f, 3f, 2).id = "Stroll";
				schedules[s].AddActionGroupToData(3f, 9f, 3).id = "Rest";
				for (int i = 0; i <= 8; i++)
				{
					guard.time.snapshotDataList[s].times.Add(i * 0.5f);
					guard.time.snapshotDataList[s].transformSnapshots.Add(new Chronos.TransformTimeline.Snapshot { position = (s == 0 ? Vector3.right : Vector3.forward) * i * 0.5f, rotation = Quaternion.identity });
				}
			}
		});
		guard.scheduleController.MergeScheduleAtSpecificAction(1, "Stroll");

		SnapshotData alibi = guard.time.snapshotDataList[0];
		Assert.Equal(9, alibi.times.Count);
		for (int i = 0; i < alibi.times.Count; i++)
		{
			float t = alibi.times[i];
			Assert.Equal((t >= 2f && t <= 3f ? Vector3.forward : Vector3.right) * t, alibi.transformSnapshots[i].position);
		}
		TimelineController tc = Game.gm.timelineController;
		tc.SetTime(2.25f);
		Assert.Equal(new Vector3(0f, 0f, 2.25f), guard.transform.position);
		tc.SetTime(3.75f);
		Assert.Equal(new Vector3(3.75f, 0f, 0f), guard.transform.position);
	}
}
