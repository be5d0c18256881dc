/*
 * Builds small levels in code inside Game.Play and checks how the world responds to the player.
 * The cases are rooms hiding their roof and walls on entry, walls hidden while they stand between
 * camera and player, marker, door and event triggers, time-of-day components, and sanctum rooms
 * opened from saved evidence. Trigger contact is simulated by calling the actor's non-public
 * trigger handlers through reflection, not through physics. Scene references are wired by field
 * name with Scenes.Set before the level starts. Game.Run advances time so each assertion sees the
 * state a set number of seconds later.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Xunit;

public class LevelWorldTests
{
	/// <summary>
	/// Creates a GameObject with the given name and parents it under the given component's object
	/// when one is passed. Returns the component of type T added to it; Unity's bool conversion
	/// skips parenting for a null parent.
	/// </summary>
	static T Add<T>(string name, Component parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	/// <summary>The engine's trigger message, sent to the actor that enters or leaves the trigger; an exception is logged, as the engine does.</summary>
	static void Touch(BaseActor actor, string trigger, bool enter = true)
	{
		// Invoke wraps anything the handler throws in a TargetInvocationException, so unwrapping
		// it logs the handler's own exception instead of failing the test at this call.
		try
		{
			// GameObject.Find only sees active objects, so the named trigger must still be active
			// when it is touched.
			typeof(BaseActor).GetMethod(enter ? "OnTriggerEnter" : "OnTriggerExit", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(actor, new object[] { GameObject.Find(trigger).GetComponent<Collider>() });
		}
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	/// <summary>
	/// Builds a room under the given parent: a roof with one renderer, one collider and a child
	/// "Beams" object, and a wall segment whose "Bricks" child is its only hideable part. It also
	/// adds a "Trigger" collider whose RoomTrigger points back at the room; the tests later look
	/// these objects up by these names.
	/// </summary>
	static RoomController Room(string name, Component parent)
	{
		RoomController room = Add<RoomController>(name, parent);
		RoofController roof = Add<RoofController>("Roof", room);
		Scenes.Set(roof, "meshRenderers", new List<MeshRenderer> { roof.gameObject.AddComponent<MeshRenderer>() });
		roof.colliders = new Collider[] { roof.gameObject.AddComponent<BoxCollider>() };
		roof.gameObjects = new[] { new GameObject("Beams") };
		roof.gameObjects[0].transform.SetParent(roof.transform);
		Scenes.Set(room, "roof", roof);
		WallSegmentController wall = Add<BoxCollider>("Wall", room).gameObject.AddComponent<WallSegmentController>();
		MeshRenderer bricks = Add<MeshRenderer>("Bricks", wall);
		Scenes.Set(wall, "walls", new List<HideableObject> { bricks.gameObject.AddComponent<HideableObject>() });
		Scenes.Set(room, "wallSegments", new List<WallSegmentController> { wall });
		Scenes.Set(Add<BoxCollider>("Trigger", room).gameObject.AddComponent<RoomTrigger>(), "controller", room);
		return room;
	}

	[Fact]
	public void TogglesASectionAndHidesTheRoofAndWallsOfTheRoomThePlayerEnters()
	{
		Game.Start();
		LevelController lc = Game.Play("Gluttony Case", () =>
		{
			LevelController level = Level.Build();
			LevelSectionController crypt = Add<LevelSectionController>("Crypt");
			Add<BoxCollider>("Floor", crypt).gameObject.AddComponent<MeshRenderer>();
			Scenes.Set(crypt, "rooms", new List<RoomController> { Room("Room", crypt) });
			Scenes.Set(level, "sections", new List<LevelSectionController> { crypt });
		});
		// The setup locals are out of scope once the level runs, so the objects are found again by
		// type and name; each of these exists once in this level.
		RoomController room = Object.FindObjectOfType<RoomController>();
		RoofController roof = Object.FindObjectOfType<RoofController>();
		WallSegmentController wall = Object.FindObjectOfType<WallSegmentController>();
		MeshRenderer bricks = GameObject.Find("Bricks").GetComponent<MeshRenderer>();
		// Before entry the roof casts normal shadows and its beams are active.
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, roof.GetComponent<MeshRenderer>().shadowCastingMode);
		Assert.True(roof.gameObjects[0].activeSelf);

		// Half a second after the player enters the room trigger, the roof only casts shadows, its
		// beams and collider are off, the wall collider is off and the bricks are fully
		// transparent.
		Touch(lc.GetPlayer(), "Trigger");
		Game.Run(0.5f);
		Assert.True(room.CharacterEntered);
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly, roof.GetComponent<MeshRenderer>().shadowCastingMode);
		Assert.False(roof.gameObjects[0].activeSelf);
		Assert.False(roof.colliders[0].enabled);
		Assert.False(wall.GetComponent<Collider>().enabled);
		Assert.Equal(0f, bricks.material.color.a);

		// Leaving the trigger reverses this: the beams and wall collider return and the bricks go
		// back to alpha 1.
		Touch(lc.GetPlayer(), "Trigger", false);
		Game.Run(0.5f);
		Assert.True(roof.gameObjects[0].activeSelf);
		Assert.True(wall.GetComponent<Collider>().enabled);
		Assert.Equal(1f, bricks.material.color.a);

		// Toggling the section by its object name turns off renderers and colliders under it, the
		// room's bricks included; a second toggle turns them back on.
		lc.ToggleSectionVisibility("Crypt");
		Assert.False(GameObject.Find("Floor").GetComponent<MeshRenderer>().enabled);
		Assert.False(GameObject.Find("Floor").GetComponent<Collider>().enabled);
		Assert.False(bricks.enabled);
		lc.ToggleSectionVisibility("Crypt");
		Assert.True(GameObject.Find("Floor").GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void AWallBetweenTheCameraAndThePlayerStaysHiddenWhileItIsInTheWay()
	{
		Game.Start();
		LevelController lc = Game.Play("Gluttony Case", () =>
		{
			Level.Build();
			WallSegmentController wall = Add<BoxCollider>("Wall").gameObject.AddComponent<WallSegmentController>();
			wall.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			Scenes.Set(wall, "walls", new List<HideableObject> { Add<MeshRenderer>("Bricks", wall).gameObject.AddComponent<HideableObject>() });
		});
		Game.Run(3f);
		Transform wall = GameObject.Find("Wall").transform;
		// Puts the wall halfway between the camera and a point one unit above the player, on the
		// camera's line of sight, so its bricks fade to alpha 0.
		wall.position = (lc.GetCamera().transform.position + lc.GetPlayer().transform.position + Vector3.up) / 2;
		Game.Run(0.5f);
		Assert.Equal(0f, GameObject.Find("Bricks").GetComponent<MeshRenderer>().material.color.a);
		// Five units to the right the wall is off that line, and the bricks return to alpha 1.
		wall.position += 5 * Vector3.right;
		Game.Run(0.5f);
		Assert.Equal(1f, GameObject.Find("Bricks").GetComponent<MeshRenderer>().material.color.a);
	}

	[Fact]
	public void TriggersStartTheirEventAndMarkersAndDoorsAnswerTheActorEntering()
	{
		GameManager gm = Game.Start();
		LevelController lc = Game.Play("Gluttony Case", () =>
		{
			LevelController level = Level.Build();
			LevelTests.Speaker("Event", "Event_Crypt");
			LevelEventTrigger trigger = Add<BoxCollider>("CryptEvent").gameObject.AddComponent<LevelEventTrigger>();
			Scenes.Set(trigger, "actorID", "Event");
			Scenes.Set(trigger, "dialogueID", "Event_Crypt");
			NonPlayerActor gideon = Add<NonPlayerActor>("Gideon");
			// The marker's actor field names Gideon, so only Gideon's arrival should act on it.
			Scenes.Set(Add<BoxCollider>("Marker", gideon).gameObject.AddComponent<DestinationMarker>(), "actor", gideon.gameObject);
			Door door = Add<Door>("Door");
			door.gameObject.AddComponent<Animator>();
			door.gameObject.AddComponent<NavMeshObstacle>();
			door.open = new UnityEvent();
			Add<BoxCollider>("DoorTrigger", door).gameObject.AddComponent<DoorTrigger>();
			RoomController hall = Add<RoomController>("Hall");
			Scenes.Set(hall, "entranceDoor", door);
			LevelSectionController section = hall.gameObject.AddComponent<LevelSectionController>();
			Scenes.Set(section, "rooms", new List<RoomController> { hall });
			Scenes.Set(level, "sections", new List<LevelSectionController> { section });
		});
		PlayerActor player = lc.GetPlayer();
		GameObject marker = GameObject.Find("Marker");
		// The player touching Gideon's marker leaves it active; Gideon touching it deactivates it.
		Touch(player, "Marker");
		Assert.True(marker.activeSelf);
		Touch(lc.GetActor("Gideon"), "Marker");
		Assert.False(marker.activeSelf);

		Door door = Object.FindObjectOfType<Door>();
		bool opened = false;
		door.open.AddListener(() => opened = true);
		// Entering the door trigger invokes the door's open event, sets the animator's Open flag
		// and turns off the NavMeshObstacle; leaving clears Open.
		Touch(player, "DoorTrigger");
		Assert.True(opened);
		Assert.True(door.GetComponent<Animator>().GetBool("Open"));
		Assert.False(door.GetComponent<NavMeshObstacle>().enabled);
		Touch(player, "DoorTrigger", false);
		Assert.False(door.GetComponent<Animator>().GetBool("Open"));

		// The event trigger carries the actor and dialogue IDs; touching it starts that dialogue
		// within a second and shows the HUD dialogue panel.
		Assert.False(gm.dialogueController.DialogueActive);
		Touch(player, "CryptEvent");
		Game.Run(1f);
		Assert.True(gm.dialogueController.DialogueActive);
		Assert.True(Game.Panel<BasePanel>(PanelGroupType.HUD, "dialogue").IsVisible());
	}

	/// <summary>
	/// A level from 6 to 18 o'clock over 60 s: lamps and birdsong from 8 to 10 fading over an hour, a market stall open
	/// from 8 to 10, a banner whose cloth material follows the clock, the sky and the clouds.
	/// </summary>
	static LevelController TimeOfDayLevel()
	{
		Game.Start();
		return Game.Play("Gluttony Case", () =>
		{
			Level.Build();
			TimeBasedLights lamps = Add<Light>("Lamps").gameObject.AddComponent<TimeBasedLights>();
			lamps.GetComponent<Light>().intensity = 2f;
			lamps.lights = new[] { lamps.GetComponent<Light>() };
			lamps.materials = new Material[0];
			// With a span of 60 the lamps fade in around the window: a quarter hour before 8 they
			// are three quarters up, 2 × 0.75 = 1.5.
			lamps.lightsActivationTimeSpan = 60;
			TimeBasedAudio birds = Add<TimeBasedAudio>("Birds");
			// The birds' volume moves from outVal -80 to inVal 0 over the same span, so a quarter
			// hour from the window it is -80 + 0.75 × 80 = -20.
			birds.soundMods = new[] { new TimeBasedAudio.SoundMod { audioMixer = new UnityEngine.Audio.AudioMixer(), parameter = "Birds", outVal = -80f, inVal = 0f, activationTimeSpan = 60f } };
			Object.FindObjectOfType<AudioController>().timeBasedComponents = new[] { birds };
			TimeBasedEnabler market = Add<TimeBasedEnabler>("Market");
			market.objects = new[] { new GameObject("Stall") };
			market.components = new Component[] { Add<BoxCollider>("Counter"), Add<Animator>("Merchant") };
			// All three components share the 8 to 10 window.
			foreach (TimeBasedComponent c in new TimeBasedComponent[] { lamps, birds, market }) { c.startHour = 8f; c.endHour = 10f; }
			Add<SkinnedMeshRenderer>("Banner").gameObject.AddComponent<TimeBasedAnimatedMaterial>();
			Add<EntroPi.CloudShadows>("Clouds").SpeedMultiplier = 2f;
			GameObject.Find("Clouds").AddComponent<TimeBasedCloudShadows>();
			// The sky is wired into the CentralTimeline, whose clock then sets the sky's
			// timeOverride.
			Scenes.Set(Object.FindObjectOfType<CentralTimeline>(), "skyController", Add<UnityEngine.AzureSky.AzureSkyController>("Sky"));
		});
	}

	/// <summary>
	/// Converts an hour to timeline seconds: the day runs 6 to 18 in 60 s, so each hour is 5 s.
	/// Hour 9 gives (9 - 6) × 5 = 15 s and hour 12 gives 30 s. The 0.2 s run lets the time-based
	/// components update before the caller asserts.
	/// </summary>
	static void SetHour(float hour)
	{
		Game.gm.timelineController.SetTime((hour - 6f) * 5f);
		Game.Run(0.2f);
	}

	[Fact]
	public void LightsAudioSkyCloudsAndEnablersFollowTheTimeLine()
	{
		LevelController lc = TimeOfDayLevel();
		Light lamps = GameObject.Find("Lamps").GetComponent<Light>();
		UnityEngine.Audio.AudioMixer mixer = Object.FindObjectOfType<TimeBasedAudio>().soundMods[0].audioMixer;
		GameObject stall = GameObject.Find("Market").GetComponent<TimeBasedEnabler>().objects[0];
		float volume;

		// At 9, inside the window: sky time 9, lamps on at full intensity 2, birds at 0, stall and
		// counter active. The cloud speed multiplier keeps its 2 and the banner still has exactly
		// one renderer.
		SetHour(9f);
		Assert.Equal(9f, Object.FindObjectOfType<UnityEngine.AzureSky.AzureSkyController>().timeOverride, 3);
		Assert.True(lamps.enabled);
		Assert.Equal(2f, lamps.intensity, 3);
		mixer.GetFloat("Birds", out volume);
		Assert.Equal(0f, volume, 3);
		Assert.True(stall.activeSelf);
		Assert.True(GameObject.Find("Counter").GetComponent<Collider>().enabled);
		Assert.Equal(2f, GameObject.Find("Clouds").GetComponent<EntroPi.CloudShadows>().SpeedMultiplier);
		Assert.Single(GameObject.Find("Banner").GetComponents<Renderer>());

		// At 7.75, a quarter hour before the window, both fades are three quarters in.
		SetHour(7.75f);
		Assert.Equal(1.5f, lamps.intensity, 3);
		mixer.GetFloat("Birds", out volume);
		Assert.Equal(-20f, volume, 3);

		// At 12, past the window and its fade: lamps off, birds at -80, stall and counter off.
		SetHour(12f);
		Assert.Equal(12f, Object.FindObjectOfType<UnityEngine.AzureSky.AzureSkyController>().timeOverride, 3);
		Assert.False(lamps.enabled);
		mixer.GetFloat("Birds", out volume);
		Assert.Equal(-80f, volume, 3);
		Assert.False(stall.activeSelf);
		Assert.False(GameObject.Find("Counter").GetComponent<Collider>().enabled);
	}

	[Fact]
	public void AfterTheEndHourLightsAndAudioFadeOut()
	{
		TimeOfDayLevel();
		// At 10.25, a quarter hour past the end, the fade-out mirrors the fade-in: 1.5 and -20.
		SetHour(10.25f);
		Assert.Equal(1.5f, GameObject.Find("Lamps").GetComponent<Light>().intensity, 3);
		float volume;
		Object.FindObjectOfType<TimeBasedAudio>().soundMods[0].audioMixer.GetFloat("Birds", out volume);
		Assert.Equal(-20f, volume, 3);
	}

	[Fact]
	public void TheEnablerSwitchesAnimatorsAndLightsWithItsWindow()
	{
		TimeOfDayLevel();
		Light lantern = GameObject.Find("Merchant").AddComponent<Light>();
		TimeBasedEnabler market = GameObject.Find("Market").GetComponent<TimeBasedEnabler>();
		// A light is appended to show that the enabler switches Animator and Light components as
		// well as colliders.
		market.components = new Component[] { market.components[0], market.components[1], lantern };
		SetHour(12f);
		Assert.False(GameObject.Find("Merchant").GetComponent<Animator>().enabled);
		Assert.False(lantern.enabled);
		SetHour(9f);
		Assert.True(GameObject.Find("Merchant").GetComponent<Animator>().enabled);
		Assert.True(lantern.enabled);
	}

	/// <summary>
	/// A sanctum room opened by Gideon's candle: its locked entrance door, when it opens, extends the room's bridge (the
	/// scene wires the door's open event to it) and plays the door's scripted steps.
	/// </summary>
	static LevelController SanctumLevel(bool candleUnlocked)
	{
		GameManager gm = Game.Start();
		// Marks the evidence "Candle" unlocked in the save data's level at index 1 before play.
		// The evidence's sanctumRoomID and the room's entranceUnlockID are both "Nave".
		if (candleUnlocked) gm.data.levels[1].evidenceUnlocked = new[] { new SavedGameData.Level.BData { id = "Candle", val = true } };
		return Game.Play("Gluttony Case", () =>
		{
			LevelController level = Level.Build();
			RecordableActor gideon = Add<RecordableActor>("Gideon");
			Scenes.Set(gideon, "testimonyData", new TestimonyData());
			gideon.sanctumEvidence = new[] { Add<EvidenceController>("Candle") };
			gideon.sanctumEvidence[0].sanctumRoomID = "Nave";
			level.sanctum = Add<SanctumLevelController>("Sanctum");
			RoomController nave = Add<RoomController>("Nave", level.sanctum);
			Scenes.Set(level.sanctum, "rooms", new List<RoomController> { nave });
			Scenes.Set(nave, "entranceUnlockID", "Nave");
			Scenes.Set(nave, "inputBlocker", new GameObject("Blocker"));
			Door door = Add<Door>("Gate", nave);
			Scenes.Set(door, "locked", true);
			door.gameObject.AddComponent<Animator>();
			door.gameObject.AddComponent<NavMeshObstacle>();
			door.open = new UnityEvent();
			Add<BoxCollider>("GateTrigger", door).gameObject.AddComponent<DoorTrigger>();
			Scenes.Set(nave, "entranceDoor", door);
			// The door's steps move by an offset of (0, -1, 0), 0.1 s apart, along a linear speed
			// curve; Step1 and Step2 sit one and two units forward.
			door.bsa = Add<BridgeScriptedAnimation>("Steps", door);
			door.bsa.offset = new Vector3(0f, -1f, 0f);
			door.bsa.interval = 0.1f;
			door.bsa.speedCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			Add<Transform>("Step1", door.bsa).localPosition = Vector3.forward;
			Add<Transform>("Step2", door.bsa).localPosition = 2 * Vector3.forward;
			BridgeController bridge = Add<Animator>("Bridge", nave).gameObject.AddComponent<BridgeController>();
			Add<BoxCollider>("Path", bridge).gameObject.AddComponent<MeshRenderer>();
			bridge.extended = true;
			door.open.AddListener(bridge.UpdateExtensionState);
		}, newGame: false);
	}

	[Fact]
	public void AnUnlockedSanctumRoomOpensItsDoorAndExtendsItsBridge()
	{
		SanctumLevel(true);
		Door door = Object.FindObjectOfType<Door>();
		BridgeController bridge = Object.FindObjectOfType<BridgeController>();
		// With the candle unlocked the room is unlocked at start: the door is unlocked and open,
		// its obstacle is off, the blocker is gone and the bridge animator's Extend is set.
		Assert.True(Object.FindObjectOfType<RoomController>().RoomUnlocked);
		Assert.False(door.Locked);
		Assert.True(door.GetComponent<Animator>().GetBool("Open"));
		Assert.False(door.GetComponent<NavMeshObstacle>().enabled);
		Assert.Null(GameObject.Find("Blocker"));
		Assert.True(bridge.GetComponent<Animator>().GetBool("Extend"));
		// After 1.5 s the last step has reached its local position two units forward, to within
		// 0.01.
		Game.Run(1.5f);
		Assert.True(Vector3.Distance(2 * Vector3.forward, GameObject.Find("Step2").transform.localPosition) < 0.01f);

		// GameObject.Find skips inactive objects, so the path is not found until the bridge's
		// animation-finished callback activates it.
		Assert.Null(GameObject.Find("Path"));
		bridge.OnAnimationFinished();
		Assert.True(GameObject.Find("Path").activeSelf);
	}

	[Fact]
	public void ALockedSanctumRoomKeepsItsDoorShut()
	{
		LevelController lc = SanctumLevel(false);
		Door door = Object.FindObjectOfType<Door>();
		Assert.False(Object.FindObjectOfType<RoomController>().RoomUnlocked);
		// Locked, the door keeps carving the nav mesh and ignores the player at its trigger; the
		// blocker stays and the steps are not found.
		Assert.True(door.GetComponent<NavMeshObstacle>().carving);
		Touch(lc.GetPlayer(), "GateTrigger");
		Assert.False(door.GetComponent<Animator>().GetBool("Open"));
		Assert.NotNull(GameObject.Find("Blocker"));
		Assert.Null(GameObject.Find("Step1"));
	}
}
