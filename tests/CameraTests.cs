/*
 * Drives the level camera with simulated frames, scroll, drag and pointer input, and checks its
 * pose. Each test plays the case, moves the player or feeds input, advances time, then expects the
 * tracked camera to sit on the line through the player's focus along the camera's forward axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The level camera: tracking the player, pan, rotate and zoom input within the level's bounds, shakes, scripted moves,
/// and the walls between the camera and the player.
/// </summary>
public class CameraTests
{
	/// <summary>
	/// Tags the camera MainCamera so that Unity's Camera.main returns it; the rest of the level
	/// comes from the player tests' builder.
	/// </summary>
	static LevelController Build()
	{
		LevelController lc = PlayerTests.Build();
		lc.GetCamera().gameObject.tag = "MainCamera";
		return lc;
	}

	/// <summary>
	/// The tracked point: a player at (5, 0, -3) gives a focus of (5, 1, -3).
	/// </summary>
	static Vector3 Focus(PlayerActor player) { return player.transform.position + Vector3.up; }

	/// <summary>
	/// Runs three frames at 30 fps. The delta is set only after the press frame, so it arrives
	/// while the button is already held, and the release comes after that frame.
	/// </summary>
	static void Drag(int button, Vector2 delta)
	{
		InputDevice.PressMouse(button);
		EngineLoop.Step(1f / 30f);
		InputDevice.SetMouseDelta(delta);
		EngineLoop.Step(1f / 30f);
		InputDevice.ReleaseMouse(button);
		EngineLoop.Step(1f / 30f);
	}

	[Fact]
	public void TheCameraTracksThePlayerAndTheMousePansRotatesAndZoomsItWithinTheLevelsBounds()
	{
		Game.Start();
		LevelController lc = Game.Play("Two Brothers Case", () => Build());
		PlayerActor player = lc.GetPlayer();
		Transform cam = lc.GetCamera().transform;
		CameraMovementController cmc = cam.GetComponent<CameraMovementController>();
		PointerDevice.Exit();
		Assert.Equal(12f, Vector3.Distance(cam.position, Focus(player)), 2);
		Assert.Equal(50f, cam.rotation.eulerAngles.x, 1);

		player.agent.Warp(new Vector3(5f, 0f, -3f));
		Game.Run(0.1f);
		Assert.Equal(Focus(player) - cam.forward * 12f, cam.position);

		// A scroll of 1 brings the distance from 12 to 10. A scroll of 20 overshoots and stops at
		// 4, which is zoom ratio 0. Scrolling back by 20 ends at ratio 1, which is 16 units.
		InputDevice.SetScroll(new Vector2(0f, 1f));
		Game.Run(0.1f);
		Assert.Equal(10f, Vector3.Distance(cam.position, Focus(player)), 2);
		InputDevice.SetScroll(new Vector2(0f, 20f));
		Game.Run(0.1f);
		Assert.Equal(4f, Vector3.Distance(cam.position, Focus(player)), 2);
		Assert.Equal(0f, cmc.GetZoomRatio());
		InputDevice.SetScroll(new Vector2(0f, -20f));
		Game.Run(0.1f);
		Assert.Equal(1f, cmc.GetZoomRatio());

		// Button 1 orbits the camera: a (40, 200) drag turns the yaw from 0 to 20 and the pitch
		// from 50 to 20, and the distance stays at 16.
		Drag(1, new Vector2(40f, 200f));
		Assert.Equal(20f, cam.rotation.eulerAngles.y, 1);
		Assert.Equal(20f, cam.rotation.eulerAngles.x, 1);
		Assert.Equal(Focus(player) - cam.forward * 16f, cam.position);

		// Button 2 pans: a drag of -100 along x moves the camera more than 4 units along its right
		// axis, away from the tracked position.
		Drag(2, new Vector2(-100f, 0f));
		Vector3 panned = cam.position - (Focus(player) - cam.forward * 16f);
		Assert.True(Vector3.Dot(panned, cam.right) > 4f, panned.ToString());
		cmc.TrackPlayer();
		Game.Run(0.1f);
		Assert.Equal(Focus(player) - cam.forward * 16f, cam.position);
	}

	[Fact]
	public void AWallBetweenTheCameraAndThePlayerFadesOutAndStaysOutUntilThePlayerLeavesIt()
	{
		Game.Start();
		Renderer wall = null;
		LevelController lc = Game.Play("Two Brothers Case", () =>
		{
			Build();
			GameObject segment = new GameObject("Wall");
			segment.transform.position = new Vector3(0f, 3f, -2f);
			segment.AddComponent<BoxCollider>().size = new Vector3(4f, 6f, 0.3f);
			GameObject mesh = new GameObject("Mesh");
			mesh.transform.SetParent(segment.transform, false);
			wall = mesh.AddComponent<MeshRenderer>();
			Scenes.Set(segment.AddComponent<WallSegmentController>(), "walls", new System.Collections.Generic.List<HideableObject> { mesh.AddComponent<HideableObject>() });
		});
		// After a second, the wall between the camera and the player has faded to alpha 0.
		Game.Run(1f);
		Assert.Equal(0f, wall.material.color.a);

		// With the player moved to (10, 0, 0), the wall is no longer in the way and its alpha
		// returns to 1.
		lc.GetPlayer().agent.Warp(new Vector3(10f, 0f, 0f));
		Game.Run(1f);
		Assert.Equal(1f, wall.material.color.a);
	}

	[Fact]
	public void ATimedShakeOffsetsTheTrackedCameraAndTheScriptedModeLeavesTheCameraToItsScript()
	{
		Game.Start();
		TimeBasedScreenShake shake = null;
		LevelController lc = Game.Play("Two Brothers Case", () =>
		{
			Build();
			shake = new GameObject("Shake").AddComponent<TimeBasedScreenShake>();
			shake.startHour = 5f;
			shake.endHour = 7f;
			// With amount 1 and a flat decay of 0.5 over two seconds, the offset from the tracked
			// position is expected to be nonzero and at most 0.5.
			Scenes.Set(shake, "shakeAmount", 1f);
			Scenes.Set(shake, "shakeDecayGraph", new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(2f, 0.5f)));
		});
		Transform cam = lc.GetCamera().transform;
		CameraMovementController cmc = cam.GetComponent<CameraMovementController>();
		Vector3 offset = cam.position - cmc.camTrackingPos;
		Assert.True(offset.magnitude > 0f && offset.magnitude <= 0.5f, offset.ToString());
		// Moving the window to hours 8 to 9 ends the shake, so the camera returns exactly to its
		// tracked position.
		shake.startHour = 8f;
		shake.endHour = 9f;
		Game.Run(0.1f);
		Assert.Equal(cmc.camTrackingPos, cam.position);

		cmc.SetCameraMode(CameraMode.Scripted);
		cam.position = new Vector3(1f, 2f, 3f);
		lc.GetPlayer().agent.Warp(new Vector3(5f, 0f, 0f));
		Game.Run(0.1f);
		Assert.Equal(new Vector3(1f, 2f, 3f), cam.position);
		cmc.SetCameraMode(CameraMode.Tracking);
		Game.Run(0.1f);
		Assert.Equal(cmc.camTrackingPos, cam.position);
		// The player at (5, 0, 0) has its focus at (5, 1, 0), and the default distance is 12.
		Assert.Equal(new Vector3(5f, 1f, 0f) - cam.forward * 12f, cam.position);
	}

	[Fact]
	public void AScreenShakeStartedAgainWhileShakingEndsWhereTheFirstBegan()
	{
		Game.Start();
		ScreenShake shake = Game.um.uiScreenShake;
		Scenes.Set(shake, "shakeDecayGraph", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(2f, 1f)));
		Vector3 rest = shake.transform.position;
		// The second start comes 0.5 seconds into the first shake. Three seconds later, the
		// transform must be back at the position it had before the first start.
		shake.OnScreenShakeStart();
		Game.Run(0.5f);
		shake.OnScreenShakeStart();
		Game.Run(3f);
		Assert.Equal(rest, shake.transform.position);
	}
}
