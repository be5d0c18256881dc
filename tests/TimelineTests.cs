/*
 * Tests the time-line clock through its buttons and TimelineController. Each test records a guard
 * walking, drives play, pause, speed steps, skips and scrubs, then reads the clock's current time,
 * scale and pause state together with the guard's pose. The recorded clock runs from 0 to 10
 * seconds, which is where the end button and the clamping put it.
 */
using UnityEngine;
using Xunit;

/// <summary>The time-line clock: play, pause, speed and rewind, scrubbing, the ends and the time span.</summary>
public class TimelineTests
{
	/// <summary>
	/// Set by Recorded, or directly in the scrub test, so each test reads the clock of the scene it
	/// built.
	/// </summary>
	TimelineController tc;

	/// <summary>
	/// Builds the editing scene, records four seconds with its guard and keeps the controller; call
	/// it before touching tc.
	/// </summary>
	RecordableActor Recorded()
	{
		RecordableActor guard = TimelineScene.Editor();
		TimelineScene.Record(4f);
		tc = Game.gm.timelineController;
		return guard;
	}

	[Fact]
	public void PlaysPausesScrubsAndRewindsTheRecordedTime()
	{
		RecordableActor guard = Recorded();
		Game.Click("playButton");
		Game.Run(1f);
		Assert.Equal(1f, tc.GetCurTime(), 1);
		Game.Click("pauseButton");
		Game.Run(1f);
		Assert.Equal(1f, tc.GetCurTime(), 1);

		// Setting the time poses the guard at once; at 3 s it has moved past x = 1.
		tc.SetTime(3f);
		Vector3 at3 = guard.transform.position;
		Assert.True(at3.x > 1f, at3.ToString());
		Game.Click("rewindButton");
		Game.Run(1f);
		Assert.Equal(2f, tc.GetCurTime(), 1);
		Assert.Equal(-1f, tc.GetTimeScale());
		Assert.True(guard.transform.position.x < at3.x);

		// Twice as fast backward, it stops at the start.
		Game.Click("rewindButton");
		// From 2 s at speed -2, 1.5 s would reach -1, so the clock clamps to 0, pauses and returns
		// the guard to the origin.
		Game.Run(1.5f);
		Assert.Equal(0f, tc.GetCurTime());
		Assert.True(tc.IsPaused);
		Assert.Equal(Vector3.zero, guard.transform.position);
	}

	[Fact]
	public void SkipsToTheBeginningAndTheEnd()
	{
		RecordableActor guard = Recorded();
		tc.SetTime(3f);
		Game.Click("endButton");
		// The end button pauses at 10 and leaves the scale at -1, ready to play backward; the
		// beginning button leaves it at 1.
		Assert.Equal(10f, tc.GetCurTime());
		Assert.True(tc.IsPaused);
		Assert.Equal(-1f, tc.GetTimeScale());

		Game.Click("beginningButton");
		Assert.Equal(0f, tc.GetCurTime());
		Assert.Equal(0f, guard.time.time);
		Assert.True(tc.IsPaused);
		Assert.Equal(1f, tc.GetTimeScale());
	}

	[Fact]
	public void FastForwardAndRewindStepTheSpeedWithinTheClocksBounds()
	{
		Recorded();
		tc.SetTime(5f);
		float[] forward = new float[4];
		for (int i = 0; i < 4; i++) { Game.Click("fastForwardButton"); forward[i] = tc.GetTimeScale(); }
		// Each click steps the scale by one, capped at ±3; the first rewind click from forward
		// speed goes straight to -1.
		Assert.Equal(new[] { 1f, 2f, 3f, 3f }, forward);
		float[] backward = new float[4];
		for (int i = 0; i < 4; i++) { Game.Click("rewindButton"); backward[i] = tc.GetTimeScale(); }
		Assert.Equal(new[] { -1f, -2f, -3f, -3f }, backward);

		// No speed runs past an end.
		Game.Click("beginningButton");
		Game.Click("rewindButton");
		// At the start a rewind, and at the end a fast forward, set the scale to 0 and pause.
		Assert.Equal(0f, tc.GetTimeScale());
		Assert.True(tc.IsPaused);
		Game.Click("endButton");
		Game.Click("fastForwardButton");
		Assert.Equal(0f, tc.GetTimeScale());
		Assert.True(tc.IsPaused);
	}

	[Fact]
	public void PlayPausesAtTheEndAndAtTheTimeSpansEnd()
	{
		Recorded();
		tc.SetTime(9f);
		Game.Click("playButton");
		Game.Run(2f);
		Assert.True(tc.IsPaused);
		// Playing from 9 for 2 s stops at the end; the range allows a small overshoot.
		Assert.InRange(tc.GetCurTime(), 10f, 10.1f);

		// A span set by its markers: replays start at its beginning and pause at its end.
		UI_SchedulePanel schedule = Game.Panel<UI_SchedulePanel>(PanelGroupType.Editing, "schedule");
		schedule.timeSpanStartTime = 2f;
		schedule.timeSpanEndTime = 5f;
		Game.Click("timespanToggle");
		Game.Click("editButton");
		Game.Click("replayButton");
		Assert.Equal(2f, tc.GetCurTime());
		Game.Click("playButton");
		// Four seconds from 2 would reach 6, but the span pauses the clock at 5.
		Game.Run(4f);
		Assert.True(tc.IsPaused);
		Assert.InRange(tc.GetCurTime(), 5f, 5.1f);
	}

	[Fact]
	public void AScrubInPlayGlidesToItsTimeAndPosesTheActorsOnTheWay()
	{
		RecordableActor guard = null;
		Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			TimelineScene.Build(10f);
			guard = TimelineScene.Actor("Guard", Vector3.zero, Vector3.right);
			TimelineScene.Walked(guard.time, 0, Vector3.right);
		});
		tc = Game.gm.timelineController;
		// 0.3 of the 10 s clock targets 3 s. The clock glides there over several frames, and
		// during the glide the guard, walking one unit a second, stands at an x equal to the
		// current time.
		tc.SetNormalizedTime(0.3f, 20f);
		Game.Run(0.1f);
		Assert.True(tc.IsLerpingToTargetTime());
		Assert.InRange(tc.GetCurTime(), 0.01f, 2.9f);
		Assert.Equal(tc.GetCurTime(), guard.transform.position.x, 3);
		Game.Until(() => !tc.IsLerpingToTargetTime());
		Assert.Equal(3f, tc.GetCurTime());
		Assert.Equal(new Vector3(3f, 0f, 0f), guard.transform.position);
	}
}
