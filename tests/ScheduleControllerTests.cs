/*
 * Tests of actor and object schedules in the editor. Each test opens "Two Brothers Case" in
 * Editing mode with the TimelineScene helpers, records through the recording panel where needed,
 * then sets the timeline controller's time and checks positions, visibility, animator flags,
 * snapshot sets and corroboration. Schedules and snapshot sets are kept in step by index: adding,
 * copying, shifting or deleting a schedule is expected to move its set the same way, and a set
 * that a schedule reuses is expected to follow these changes too.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Schedule-driven behaviour: the active schedule's actions while recording, and the schedules with their snapshot sets.</summary>
public class ScheduleControllerTests
{
	[Fact]
	public void TheActiveSchedulesGroupsActAtTheirTimesWhileRecording()
	{
		RecordableActor guard = TimelineScene.Editor();
		// The hiding group runs from 6 s to 8 s; its one action sends the guard to waypoint 2, (0,
		// 0, 10), hides him and sets "Hiding".
		ScheduleActionData hide = guard.scheduleController.scheduleDataList[0].AddActionGroupToData(6f, 8f, 2).actions[0];
		hide.waypointIndex = 2;
		hide.invisible = true;
		hide.animParameters.Add(new ScheduleAnimationParameterData { id = "Hiding", type = AnimatorControllerParameterType.Bool, boolVal = true });
		Animator animator = guard.GetComponent<Animator>();
		RecordingPanel recording = Game.Panel<RecordingPanel>(PanelGroupType.Editing, "recording");

		recording.OnRecord();
		// At 5.9 s the walk still heads for waypoint 1, (10, 0, 0), and nothing has changed; 0.2 s
		// later, past 6 s, all the hiding changes have taken effect.
		Game.Run(5.9f);
		Assert.Equal(new Vector3(10f, 0f, 0f), guard.agent.destination);
		Assert.False(guard.invisible);
		Assert.False(animator.GetBool("Hiding"));
		Game.Run(0.2f);
		Assert.Equal(new Vector3(0f, 0f, 10f), guard.agent.destination);
		Assert.True(guard.invisible);
		Assert.False(guard.renderer.enabled);
		Assert.True(animator.GetBool("Hiding"));
		// The change is recorded at the group's start.
		Assert.Contains(guard.time.transform.times, t => t >= 6f && t < 6.04f);

		// Replays come from the snapshots: the actions stay still.
		recording.OnReplay();
		// The flag is cleared by hand before replay, so its staying false after 7 s shows that the
		// replay did not run the action again.
		animator.SetBool("Hiding", false);
		Game.Panel<TimelinePanel>(PanelGroupType.Editing, "timeline").OnPlay();
		Game.Run(7f);
		Assert.False(animator.GetBool("Hiding"));
	}

	[Fact]
	public void AnObjectsActionMovesItOverTheActionsLengthWhileRecording()
	{
		Transform chair = null;
		Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			TimelineScene.Build(10f);
			chair = new GameObject("Chair").transform;
			// The chair has a plain ScheduleController and no actor; its group from 1 s to 3 s
			// moves it to (0, 0, 6).
			ScheduleData schedule = new ScheduleData(0) { actorID = "Chair" };
			schedule.AddStartActionGroupToData();
			schedule.AddActionGroupToData(1f, 3f, 1).actions[0].position = new Vector3(0f, 0f, 6f);
			ScheduleController schedules = chair.gameObject.AddComponent<ScheduleController>();
			schedules.scheduleDataList.Add(schedule);
			schedules.activeTimelineData = schedule;
			chair.gameObject.AddComponent<RecordableObjectController>();
			TimelineScene.Clock(chair.gameObject.AddComponent<LocalTimeline>());
		}, GameMode.Editing);
		TimelineScene.Record(4f);
		TimelineController tc = Game.gm.timelineController;
		tc.SetTime(1f);
		Assert.Equal(Vector3.zero, chair.position);
		// The action lasts from 1 s to 2.5 s.
		tc.SetTime(1.75f);
		// At 1.75 s the chair is halfway through the 1.5 s move, (1.75 − 1) / 1.5 = 0.5, so z is 6
		// × 0.5 = 3, compared to one decimal place.
		Assert.Equal(3f, chair.position.z, 1);
		tc.SetTime(3f);
		Assert.Equal(new Vector3(0f, 0f, 6f), chair.position);
	}

	[Fact]
	public void SchedulesAreAddedDuplicatedShiftedAndDeletedWithTheirSnapshotSets()
	{
		RecordableActor guard = TimelineScene.Editor();
		TimelineScene.Record(4f);
		Game.Panel<RecordingPanel>(PanelGroupType.Editing, "recording").OnEdit();
		ActorScheduleController schedules = guard.scheduleController;
		List<SnapshotData> sets = guard.time.snapshotDataList;
		SnapshotData walk = sets[0];

		schedules.AddNewSchedule();
		Assert.Equal(2, sets.Count);
		Assert.Empty(sets[1].times);
		Assert.Equal(2, schedules.waypointsList.Count);

		// A copy has a set of its own: clearing it leaves the original's.
		schedules.DuplicateScheduleAtIndex(0);
		Assert.Equal("Default (Copy)", schedules.scheduleDataList[2].scheduleID);
		Assert.Equal(walk.times, sets[2].times);
		schedules.DeleteSnapshotAtIndex(2);
		Assert.Empty(sets[2].times);
		Assert.Same(walk, sets[0]);
		// A second copy of the walk is added as set 3, so the sets are now [walk, empty, cleared,
		// copy].
		schedules.DuplicateScheduleAtIndex(0);

		// The first two swap places, and so do their sets.
		schedules.ShiftScheduleIndex(0, 1);
		Assert.Same(walk, sets[1]);
		Assert.Equal("Default", schedules.scheduleDataList[1].scheduleID);

		// Deleting the first (the empty one) takes its set: the walk and its second copy follow on theirs.
		SnapshotData copy = sets[3];
		schedules.DeleteScheduleAtIndex(0);
		Assert.Equal(3, sets.Count);
		Assert.Same(walk, sets[0]);
		Assert.Same(copy, sets[2]);
		// After the swap and the deletion, the sets are [walk, cleared, copy], and each schedule's
		// SnapshotIndex has been renumbered to match its position.
		Assert.Equal(new[] { 0, 1, 2 }, schedules.scheduleDataList.ConvertAll(d => d.SnapshotIndex));
		schedules.SetIndex(2);
		Game.gm.timelineController.SetTime(3f);
		// Choosing the second copy and moving to 3 s puts the guard beyond x = 2, which means that
		// copy's set still holds the recorded walk.
		Assert.True(guard.transform.position.x > 2f);
	}

	[Fact]
	public void ASchedulesReusedSnapshotSetFollowsItsCopiesAndDeletions()
	{
		RecordableActor guard = TimelineScene.Editor();
		TimelineScene.Record(4f);
		Game.Panel<RecordingPanel>(PanelGroupType.Editing, "recording").OnEdit();
		ActorScheduleController schedules = guard.scheduleController;
		TimelineController tc = Game.gm.timelineController;
		// The walk's set moves to 1; schedule 2 reuses it, and so does its copy, 3.
		schedules.AddNewSchedule();
		schedules.ShiftScheduleIndex(0, 1);
		schedules.AddNewSchedule();
		schedules.SetSnapshotReuse(2, true);
		schedules.SetSnapshotIndex(2, 1);
		schedules.DuplicateScheduleAtIndex(2);

		// Deleting schedule 0 moves the walk's set from 1 to 0, so schedules 1 and 2, which reuse
		// it, must now point at 0 to replay the walk.
		schedules.DeleteScheduleAtIndex(0);
		for (int i = 1; i < 3; i++)
		{
			// Each pass puts the guard back at the origin, so a pass cannot succeed on the
			// position left by the one before it.
			guard.transform.position = Vector3.zero;
			schedules.SetIndex(i);
			tc.SetTime(3f);
			Assert.True(guard.transform.position.x > 2f, i + ": " + guard.transform.position);
		}
	}

	[Fact]
	public void AnAlibiGroupIsCorroboratedOnlyWhenTheWitnessSawTheSameGroupsDuringIt()
	{
		RecordableActor guard = null;
		Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			TimelineScene.Build();
			guard = TimelineScene.Actor("Guard", Vector3.zero, Vector3.right);
			TimelineScene.Actor("Maid", Vector3.forward, Vector3.right).GetTestimonyData().hasBeenSeen = true;
			List<ScheduleData> schedules = guard.GetComponent<ActorScheduleController>().scheduleDataList;
			// The guard's alibi: the kitchen from 10 s to 40 s, then the yard from 40 s to 50 s.
			schedules[0].AddActionGroupToData(10f, 40f, 1).id = "Kitchen";
			schedules[0].AddActionGroupToData(40f, 50f, 2).id = "Yard";
			// What the maid saw of him: the kitchen, the garden while he says he was still in the kitchen, and the yard.
			schedules.Add(new ScheduleData(1) { actorID = "Guard", witnessID = "Maid" });
			schedules[1].AddStartActionGroupToData();
			schedules[1].AddActionGroupToData(5f, 15f, 1).id = "Kitchen";
			schedules[1].AddActionGroupToData(20f, 30f, 2).id = "Garden";
			schedules[1].AddActionGroupToData(42f, 48f, 3).id = "Yard";
			// A second snapshot set, alongside the one Clock added, to go with the witness
			// schedule.
			guard.time.AddNewSnapshotData();
		});
		List<ScheduleActionGroupData> alibi = guard.scheduleController.activeTimelineData.items;
		// The kitchen is not corroborated because, between 20 s and 30 s, inside the 10–40 s
		// alibi, the maid saw the garden. The yard is corroborated because she saw only the yard,
		// from 42 s to 48 s, within its 40–50 s span.
		Assert.False(alibi.Find(g => g.id == "Kitchen").corroborated);
		Assert.True(alibi.Find(g => g.id == "Yard").corroborated);
	}
}
