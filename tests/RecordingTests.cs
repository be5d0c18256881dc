/*
 * Exercises recording and replay of an actor's motion by driving the game through its test hosts:
 * an editor scene is built, the engine loop is stepped at 1/30 s while recording, and the timeline
 * controller is then scrubbed or played so that positions can be compared with what was captured.
 * The tests cover each schedule keeping its own snapshot set, merging a witnessed schedule into
 * the alibi at a named group, interpolation of an animation state's time, the panel's mode
 * switches, recording inside a time span, and export and import of recording files. Follows
 * compares replay against sampled lists. StrollSeen builds the two-schedule merge case. Summary
 * flattens actor data into a string so that two recordings can be compared as a whole.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Recording and replay in the editor, the snapshot sets of the schedules, and the recording files.</summary>
public class RecordingTests
{
	[Fact]
	public void ReplaysTheRecordedMotionForwardAndBackward()
	{
		RecordableActor guard = TimelineScene.Editor();
		// Parallel lists: entry i holds the actor's local time and its position after the i-th
		// recorded step, and Follows searches them by time.
		var times = new List<float>();
		var positions = new List<Vector3>();
		Game.Click("recordButton");
		// 120 steps of 1/30 s record four seconds of motion.
		for (int i = 0; i < 120; i++)
		{
			EngineLoop.Step(1f / 30f);
			times.Add(guard.time.time);
			positions.Add(guard.transform.position);
		}
		// Replay puts time back at zero, so the actor must stand at its starting point, the
		// origin.
		Game.Click("replayButton");
		Assert.Equal(Vector3.zero, guard.transform.position);

		// Playing forward 100 frames covers about 3.3 s, so the actor must have moved beyond x =
		// 3.
		Game.Click("playButton");
		Follows(guard, times, positions);
		Assert.True(guard.transform.position.x > 3f);
		// Rewind runs time back from where play stopped, and 100 frames return it close to the
		// start, below x = 1.
		Game.Click("rewindButton");
		Follows(guard, times, positions);
		Assert.True(guard.transform.position.x < 1f);
	}

	/// <summary>For 100 frames the guard stands where it stood when recorded at the same time (within a frame's walk).</summary>
	static void Follows(RecordableActor guard, List<float> times, List<Vector3> positions)
	{
		// On each frame, finds the recorded sample nearest in time by a linear scan and requires
		// the replayed position to lie within 0.1 of it, which allows for being between two
		// samples.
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
		// Records four seconds into the snapshot set of schedule 0, the active one.
		TimelineScene.Record(4f);
		Game.Click("editButton");
		ActorScheduleController schedules = guard.scheduleController;
		// Adds schedule 1, whose group from 1 s to 9 s sends its first action to waypoint 2, so
		// its recorded route differs from schedule 0's.
		schedules.AddNewSchedule();
		schedules.scheduleDataList[1].AddActionGroupToData(1f, 9f, 1).actions[0].waypointIndex = 2;
		// Switching the index also switches the snapshot set that the next recording writes into.
		schedules.SetIndex(1);
		TimelineScene.Record(4f);

		TimelineController tc = Game.gm.timelineController;
		// Each schedule must replay its own set: schedule 0 moves along x only, and schedule 1
		// along z only.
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
		// On both schedules: walk 1 to 2 s, stroll 2 to 3 s, rest 3 to 9 s. Walked fills set s
		// with positions of direction times t.
		RecordableActor guard = StrollSeen((seen, schedules) =>
		{
			// Both schedules walk, stroll and rest; recorded along x in the first, along z in the second.
			for (int s = 0; s < 2; s++)
			{
				schedules[s].AddActionGroupToData(1f, 2f, 1).id = "Walk";
				schedules[s].AddActionGroupToData(2f, 3f, 2).id = "Stroll";
				schedules[s].AddActionGroupToData(3f, 9f, 3).id = "Rest";
				TimelineScene.Walked(seen.time, s, s == 0 ? Vector3.right : Vector3.forward);
			}
		});

		// After the merge, set 0 keeps its x samples outside the stroll, and only the samples from
		// 2 s to 3 s, inclusive, come from the seen set's z motion.
		SnapshotData alibi = guard.time.snapshotDataList[0];
		Assert.Equal(9, alibi.times.Count);
		for (int i = 0; i < alibi.times.Count; i++)
		{
			float t = alibi.times[i];
			Assert.Equal((t >= 2f && t <= 3f ? Vector3.forward : Vector3.right) * t, alibi.transformSnapshots[i].position);
		}
		TimelineController tc = Game.gm.timelineController;
		// 2.25 s falls inside the stroll and is replayed along z, while 3.75 s is past it and is
		// replayed along x again.
		tc.SetTime(2.25f);
		Assert.Equal(new Vector3(0f, 0f, 2.25f), guard.transform.position);
		tc.SetTime(3.75f);
		Assert.Equal(new Vector3(3.75f, 0f, 0f), guard.transform.position);
	}

	[Fact]
	public void MergingAGroupThatBeginsInsideAnEarlierGroupReplacesThatGroupToo()
	{
		// Seen: stroll from 2 s. His own: walk until 3 s, stroll from 3 s. Merging at the stroll
		// must cut his walk back to end at 2 s and replace his stroll.
		RecordableActor guard = StrollSeen((seen, schedules) =>
		{
			// He says he walked until 3 s; she saw him stroll from 2 s.
			schedules[0].AddActionGroupToData(1f, 3f, 1).id = "Walk";
			schedules[0].AddActionGroupToData(3f, 5f, 2).id = "Stroll";
			schedules[1].AddActionGroupToData(1f, 2f, 1).id = "Walk";
			schedules[1].AddActionGroupToData(2f, 5f, 2).id = "Stroll";
		});
		// End times 0, 2 and 5 belong to the start group, the trimmed walk and the merged stroll 2
		// to 5 s. No fourth group is left.
		Assert.Equal(new[] { 0f, 2f, 5f }, guard.scheduleController.activeTimelineData.items.ConvertAll(g => g.endTime));
	}

	/// <summary>
	/// The guard with his own schedule and the schedule "Seen", each with its snapshot set; groups fills them as the
	/// level loads. Then the stroll that was seen is merged into his alibi.
	/// </summary>
	static RecordableActor StrollSeen(System.Action<RecordableActor, List<ScheduleData>> groups)
	{
		// The actor is assigned only inside the builder callback, so the merge below relies on
		// that callback having run before Game.Play returns.
		RecordableActor guard = null;
		Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			TimelineScene.Build();
			guard = TimelineScene.Actor("Guard", Vector3.zero, Vector3.right);
			List<ScheduleData> schedules = guard.GetComponent<ActorScheduleController>().scheduleDataList;
			// Schedule 1, "Seen", belongs to the same actor. It gets its own start group and a
			// second snapshot set, so that there is one set for each schedule.
			schedules.Add(new ScheduleData(1) { actorID = "Guard", scheduleID = "Seen" });
			schedules[1].AddStartActionGroupToData();
			guard.time.AddNewSnapshotData();
			groups(guard, schedules);
		});
		// Merges schedule 1's group "Stroll", with its span of snapshots, into the active
		// schedule.
		guard.scheduleController.MergeScheduleAtSpecificAction(1, "Stroll");
		return guard;
	}

	[Fact]
	public void AnAnimationStatesTimeIsInterpolatedBetweenSnapshots()
	{
		SimpleAnimation animation = null;
		Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			TimelineScene.Build();
			animation = TimelineScene.Actor("Guard", Vector3.zero, Vector3.right).gameObject.AddComponent<SimpleAnimation>();
			// Writes the private serialized state list directly: one state, "Idle", four seconds
			// long.
			Scenes.Set(animation, "m_States", new[] { new SimpleAnimation.EditorState { name = "Idle", length = 4f } });
		}, GameMode.Editing);
		SimpleAnimation.State idle = animation.GetState(Animator.StringToHash("Idle"));
		// Gives Idle full weight at once, with no fade.
		animation.Blend("Idle", 1f, 0f);
		Game.Click("recordButton");
		// The Animator plays the state over four seconds.
		for (int i = 0; i < 90; i++)
		{
			// Sets the time one frame ahead, so that the snapshot taken after the step at time t
			// holds t / 4. For example, before the first step the value is (0 + 1/30) / 4, about
			// 0.0083.
			idle.normalizedTime = (Game.gm.timelineController.GetCurTime() + 1f / 30f) / 4f;
			EngineLoop.Step(1f / 30f);
		}
		Game.Click("replayButton");
		// Halfway between the snapshots nearest 2.25 s, the replayed state's time must read 2.25 /
		// 4 = 0.5625, to two decimals.
		Game.gm.timelineController.SetTime(2.25f);
		Assert.Equal(2.25f / 4f, idle.normalizedTime, 2);
	}

	[Fact]
	public void TheRecordingPanelSwitchesBetweenEditingRecordingAndReplaying()
	{
		RecordableActor guard = TimelineScene.Editor();
		RecordingController rc = Game.gm.recordingController;
		TimelineController tc = Game.gm.timelineController;
		Button edit = GameObject.Find("editButton").GetComponent<Button>();
		Button record = GameObject.Find("recordButton").GetComponent<Button>();
		Collider marker = guard.waypointController.GetComponentInChildren<WaypointMarker>().GetComponent<Collider>();
		// In editing mode the timeline is paused, the edit button is disabled, and the waypoint
		// marker's collider is on.
		Assert.Equal(TimelineState.Editing, rc.GetMode());
		Assert.True(tc.IsPaused);
		Assert.False(edit.interactable);
		Assert.True(marker.enabled);

		Game.Click("recordButton");
		Game.Run(2f);
		Assert.Equal(TimelineState.Recording, rc.GetMode());
		Assert.True(guard.time.isRecording);
		Assert.True(guard.agent.enabled);
		// After two seconds of recording the time reads 2, to one decimal. The record button and
		// the marker's collider are off, and the navigation agent is driving the actor.
		Assert.Equal(2f, tc.GetCurTime(), 1);
		Assert.False(record.interactable);
		Assert.False(marker.enabled);

		Game.Click("replayButton");
		// Replaying stops recording, disables the agent, pauses, and rewinds to zero.
		Assert.Equal(TimelineState.Replaying, rc.GetMode());
		Assert.False(guard.time.isRecording);
		Assert.False(guard.agent.enabled);
		Assert.True(tc.IsPaused);
		Assert.Equal(0f, tc.GetCurTime());

		Game.Click("editButton");
		Assert.True(marker.enabled);
		Assert.True(record.interactable);
	}

	[Fact]
	public void RecordingInATimeSpanStopsAtItsEndAndTurnsToReplaying()
	{
		RecordableActor guard = TimelineScene.Editor();
		// A full six seconds are recorded first, so that the span rerecords only the middle of an
		// existing recording.
		TimelineScene.Record(6f);
		UI_SchedulePanel schedule = Game.Panel<UI_SchedulePanel>(PanelGroupType.Editing, "schedule");
		schedule.timeSpanStartTime = 2f;
		schedule.timeSpanEndTime = 4f;
		// Gives the first action of group 1 a one-shot trigger "Wave", which must not fire when
		// recording begins partway into that group.
		guard.scheduleController.scheduleDataList[0].items[1].actions[0].animParameters.Add(new ScheduleAnimationParameterData { id = "Wave", type = AnimatorControllerParameterType.Trigger, boolVal = true });
		Game.Click("timespanToggle");
		Game.Click("editButton");
		Game.Click("recordButton");
		TimelineController tc = Game.gm.timelineController;
		// Recording in a span starts at the span's start time.
		Assert.Equal(2f, tc.GetCurTime());
		// Starting inside the walk does not replay its one-shot animation.
		Assert.False(guard.GetComponent<Animator>().GetBool("Wave"));
		// Three seconds run past the span's end at 4 s. Recording stops there and turns into
		// replaying, rewound to the span start of 2 s.
		Game.Run(3f);
		Assert.Equal(TimelineState.Replaying, Game.gm.recordingController.GetMode());
		Assert.Equal(2f, tc.GetCurTime());
		// What was recorded before the span is kept.
		Assert.Contains(guard.time.transform.times, t => t > 1f && t < 2f);
		// In the walk's last half second no action of it is applied yet.
		guard.scheduleController.ActivateActionGroupAtTime(4.8f);
		Assert.Equal(1f, guard.scheduleController.AnimSpeed);
	}

	[Fact]
	public void ExportsARecordingAndImportsItIntoAFreshActorAfterNewClearsIt()
	{
		RecordableActor guard = TimelineScene.Editor();
		TimelineScene.Record(4f);
		Game.Click("Export");
		// Export writes one JSON file per actor under Recordings in the persistent data folder,
		// named after the actor.
		string path = Path.Combine(Application.persistentDataPath, "Recordings", "Guard.json");
		string exported = Summary(JsonConvert.DeserializeObject<ActorData>(File.ReadAllText(path)));
		// "Walk@1" is the summary form of a group with id Walk that starts at 1 s.
		Assert.Contains("Walk@1", exported);

		// The next session, in the same save folder.
		EngineLoop.Reset();
		// reset: false keeps the save folder from before, so Import can find the exported file.
		guard = TimelineScene.Editor(reset: false);
		// New must leave exactly one schedule holding only its Start group, one empty snapshot
		// set, and one path of two waypoints.
		Game.Click("New");
		ScheduleData schedule = Assert.Single(guard.scheduleController.scheduleDataList);
		Assert.Equal("Start", Assert.Single(schedule.items).id);
		Assert.Empty(Assert.Single(guard.time.snapshotDataList).times);
		Assert.Equal(2, Assert.Single(guard.scheduleController.waypointsList).waypoints.Count);

		Game.Click("Import");
		// Import must restore the same times, positions, groups and waypoints as were exported,
		// and the restored recording must replay.
		Assert.Equal(exported, Summary(new ActorData(guard)));
		Game.gm.timelineController.SetTime(3f);
		Assert.True(guard.transform.position.x > 2f);
	}

	/// <summary>The recorded times and positions of each set, the groups of each schedule and the points of each path.</summary>
	static string Summary(ActorData data)
	{
		// Uses ";" between list entries and "|" between the three sections. Each set's times and
		// positions are joined with no separator between them, so the result is meant only for
		// comparing one summary with another.
		return string.Join(";", data.snapshotDataList.ConvertAll(s => string.Join(",", s.times) + string.Join(",", s.transformSnapshots.ConvertAll(x => x.position))))
			+ "|" + string.Join(";", data.scheduleDataList.ConvertAll(s => string.Join(",", s.items.ConvertAll(g => g.id + "@" + g.startTime))))
			+ "|" + string.Join(";", data.waypointDataList.ConvertAll(w => string.Join(",", w.waypoints.ConvertAll(p => p.point))));
	}
}
