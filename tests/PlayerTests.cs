/*
 * Plays levels built in code and drives a simulated mouse and keyboard one frame at a time. It
 * checks how the player moves, how hovering sets outlines and the cursor, and how the action menu
 * offers and runs actions on doors, evidence and teleporters. It also checks how pause, a text
 * field in use and editing mode route input. Helpers wire objects by field name as a scene would,
 * and Point and Click advance the engine one 30 Hz frame per input step so handlers see each
 * change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's jobs in a level: input routing, moving, hovering and choosing actions on the level's objects.
/// </summary>
public class PlayerTests
{
	/// <summary>
	/// Wraps Level.Build with zoom limits of 4 to 16 and a camera pitched 50° down. It adds a 100 ×
	/// 1 × 100 ground box centred at y = -0.5, so its top face lies at y = 0 where ground clicks
	/// land.
	/// </summary>
	internal static LevelController Build()
	{
		LevelController lc = Level.Build();
		lc.minZoom = 4f;
		lc.maxZoom = 16f;
		lc.GetCamera().transform.rotation = Quaternion.Euler(50f, 0f, 0f);
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
		return lc;
	}

	/// <summary>A door of a room in the level's section, facing the player, with its outline and open animation.</summary>
	static Door AddDoor(LevelController lc, Vector3 position, string unlockID = null)
	{
		GameObject room = new GameObject("Room");
		GameObject go = new GameObject("Door");
		go.transform.position = position;
		go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
		go.AddComponent<Animator>();
		go.AddComponent<NavMeshObstacle>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<cakeslice.Outline>();
		Door door = go.AddComponent<Door>();
		// Naming the materials lets tests tell locked from unlocked by the renderer's material
		// name.
		Scenes.Set(door, "lockedMaterial", new Material((Shader)null) { name = "Locked" });
		Scenes.Set(door, "unlockedMaterial", new Material((Shader)null) { name = "Unlocked" });
		RoomController rc = room.AddComponent<RoomController>();
		Scenes.Set(rc, "entranceDoor", door);
		// Without an unlock ID the room goes into a new section that becomes the level's only
		// section. With one, the door starts locked and the room goes into a new sanctum with that
		// entrance ID.
		if (unlockID == null)
		{
			LevelSectionController section = new GameObject("Section").AddComponent<LevelSectionController>();
			Scenes.Set(section, "rooms", new List<RoomController> { rc });
			Scenes.Set(lc, "sections", new List<LevelSectionController> { section });
		}
		else
		{
			Scenes.Set(door, "locked", true);
			Scenes.Set(rc, "entranceUnlockID", unlockID);
			lc.sanctum = new GameObject("Sanctum").AddComponent<SanctumLevelController>();
			Scenes.Set(lc.sanctum, "rooms", new List<RoomController> { rc });
		}
		return door;
	}

	/// <summary>A piece of evidence with its shell effect and one knowledge entry, filled before it wakes as in a scene.</summary>
	static EvidenceController AddEvidence(Vector3 position)
	{
		GameObject go = new GameObject("Knife");
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		EvidenceController ec = go.AddComponent<EvidenceController>();
		KnowledgeDataContainer kdc = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
		kdc.data = new KnowledgeData { id = "Knife", name = "Knife" };
		ec.knowledgeDataContainers.Add(kdc);
		ec.shellObjects = new[] { new GameObject("Shell") };
		new GameObject("Outline").AddComponent<cakeslice.Outline>().transform.SetParent(go.transform);
		go.SetActive(true);
		return ec;
	}

	/// <summary>A teleporter whose destination lies far off; the level's camera is the main one and carries the transition.</summary>
	static Teleporter AddTeleporter(LevelController lc, Vector3 position)
	{
		GameObject cam = lc.GetCamera().gameObject;
		cam.tag = "MainCamera";
		TeleportTransition tt = cam.AddComponent<TeleportTransition>();
		// The burn rate climbs from 0 to 1 over the first half second.
		tt.burnRate = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f));
		Scenes.Blank(tt);
		GameObject go = new GameObject("Teleporter");
		// Kept inactive while its destination and profile are filled, then activated at the end.
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		Teleporter teleporter = go.AddComponent<Teleporter>();
		GameObject destination = new GameObject("Destination");
		// The player lands at this destination plus its offset from the teleporter at the moment
		// of use.
		destination.transform.position = new Vector3(30f, 0f, 30f);
		Scenes.Set(teleporter, "destination", destination.transform);
		teleporter.originProfile = ScriptableObject.CreateInstance<UnityEngine.Rendering.PostProcessing.PostProcessProfile>();
		// The origin profile holds one LensDistortion, which the transition sets to -35 by the
		// time it is ready to teleport.
		teleporter.originProfile.settings.Add(ScriptableObject.CreateInstance<UnityEngine.Rendering.PostProcessing.LensDistortion>());
		go.SetActive(true);
		return teleporter;
	}

	/// <summary>Sends a physics message, as the engine does when the actor's collider meets a trigger.</summary>
	static void Send(Component target, string message, Collider other)
	{
		// Looks the handler up on the target's runtime type, public or not, and invokes it. Unlike
		// Touch in LevelWorldTests, an exception here is not caught.
		target.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
			.Invoke(target, new object[] { other });
	}

	/// <summary>The action menu's shown buttons by label.</summary>
	internal static Dictionary<string, Button> Actions()
	{
		var buttons = new Dictionary<string, Button>();
		// Keys each active button by its TextMeshPro label; if a label repeats, the last button
		// wins.
		foreach (Button b in Game.Panel<PlayerActionPanel>(PanelGroupType.HUD, "playerAction").GetComponentsInChildren<Button>())
			buttons[b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text] = b;
		return buttons;
	}

	/// <summary>Moves the mouse onto the world point, as seen by the level's camera.</summary>
	internal static void Point(Vector3 world)
	{
		// Clears the UI pointer first so a panel does not keep the hover, then sets a nonzero
		// mouse delta and steps one 30 Hz frame so the move is seen.
		PointerDevice.Exit();
		InputDevice.SetMousePosition(Game.gm.levelController.GetCamera().WorldToScreenPoint(world));
		InputDevice.SetMouseDelta(new Vector2(1f, 0f));
		EngineLoop.Step(1f / 30f);
	}

	internal static void Click(Vector3 world)
	{
		// Press and release each get their own frame, so a Click takes three frames. Two Clicks in
		// a row press three frames, 0.1 s, apart.
		Point(world);
		InputDevice.PressMouse(0);
		EngineLoop.Step(1f / 30f);
		InputDevice.ReleaseMouse(0);
		EngineLoop.Step(1f / 30f);
	}

	[Fact]
	public void AClickOnTheGroundSendsThePlayerThereWalkingNearRunningFarOrOnADoubleClick()
	{
		Game.Start();
		PlayerActor player = Game.Play("Two Brothers Case", () => Build()).GetPlayer();
		// A point 4 units away gets walking speed; z = 14, 10 units further on, gets running
		// speed.
		Click(new Vector3(0f, 0f, 4f));
		Game.Run(1f);
		Assert.Equal(player.speedWalk, player.agent.speed);
		Game.Run(2f);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(0f, 0f, 4f)) < 0.1f, player.transform.position.ToString());

		Click(new Vector3(0f, 0f, 14f));
		Game.Run(1f);
		Assert.Equal(player.speedRun, player.agent.speed);
		Game.Run(3f);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(0f, 0f, 14f)) < 0.1f, player.transform.position.ToString());

		// A double click runs, however near.
		Click(new Vector3(0f, 0f, 17f));
		Click(new Vector3(0f, 0f, 17f));
		Game.Run(0.5f);
		Assert.Equal(player.speedRun, player.agent.speed);
	}

	[Fact]
	public void HoveringADoorOutlinesItAndItsOpenActionWalksThePlayerThereAndOpensIt()
	{
		Game.Start();
		Door door = null;
		PlayerActor player = Game.Play("Two Brothers Case", () => door = AddDoor(Build(), new Vector3(0f, 1f, 6f))).GetPlayer();
		bool opened = false;
		door.open.AddListener(() => opened = true);

		// Hovering outlines the door and sets the point cursor; clicking it opens the action menu
		// with "Open" only.
		Point(door.transform.position);
		Assert.True(door.GetComponent<cakeslice.Outline>().enabled);
		Assert.Equal("cursor_point", Cursor.image.name);
		Click(door.transform.position);
		Game.Run(0.5f);
		PlayerActionPanel panel = Game.Panel<PlayerActionPanel>(PanelGroupType.HUD, "playerAction");
		Assert.True(panel.IsVisible());
		Assert.Equal(new[] { "Open" }, Actions().Keys);

		// Choosing Open hides the menu, but the door opens only after the player walks up. The
		// player ends one unit in front of it at (0, 1, 5), on the side the 180° door rotation
		// faces.
		PointerDevice.Click(Actions()["Open"].gameObject);
		Game.Run(0.5f);
		Assert.False(panel.IsVisible());
		Assert.False(opened);
		Game.Run(4f);
		Assert.True(opened);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(0f, 1f, 5f)) < 0.2f, player.transform.position.ToString());
		Assert.True(door.GetComponent<Animator>().GetBool("Open"));
		Assert.False(door.GetComponent<NavMeshObstacle>().enabled);
	}

	[Fact]
	public void ExaminingEvidenceHidesItsShellAndAddsItsKnowledgeOnce()
	{
		Game.Start();
		EvidenceController ec = null;
		Game.Play("Two Brothers Case", () => { Build(); ec = AddEvidence(new Vector3(2f, 0.5f, 3f)); });
		// Hovering the evidence enables its outline renderer and the magnify cursor. Examining it
		// hides the shell and discovers the knowledge ID "Knife".
		Point(ec.transform.position);
		Assert.True(ec.outlineRenderer.enabled);
		Assert.Equal("cursor_magnify", Cursor.image.name);
		Click(ec.transform.position);
		Game.Run(0.5f);
		PointerDevice.Click(Actions()["Examine"].gameObject);
		Game.Run(4f);
		Assert.True(ec.IsExamined());
		Assert.False(ec.shellObjects[0].activeSelf);
		Assert.True(Game.gm.knowledgeController.IsKnowledgeDiscovered("Knife"));

		// Clicked again, the examined evidence still opens the menu but offers no action, so its
		// knowledge is added once.
		Click(ec.transform.position);
		Game.Run(0.5f);
		Assert.True(Game.Panel<PlayerActionPanel>(PanelGroupType.HUD, "playerAction").IsVisible());
		Assert.Empty(Actions());
	}

	[Fact]
	public void ALockedDoorCannotBeOpenedUntilItsRoomIsUnlockedAndThenOpensAsTheActorPasses()
	{
		Game.Start();
		Door door = null;
		PlayerActor player = Game.Play("Two Brothers Case", () => door = AddDoor(Build(), new Vector3(0f, 1f, 6f), "Cellar")).GetPlayer();
		// A locked door carves the nav mesh, and its menu holds a single "Locked" entry that
		// cannot be pressed.
		Assert.True(door.GetComponent<NavMeshObstacle>().carving);
		Click(door.transform.position);
		Game.Run(0.5f);
		Assert.False(Actions()["Locked"].interactable);
		Assert.Single(Actions());

		RoomController room = GameObject.Find("Room").GetComponent<RoomController>();
		// With another ID, UpdateEntranceUnlockState returns false and the door stays locked. With
		// the room's own ID it returns true, unlocks the door, stops carving and swaps in the
		// unlocked material.
		Assert.False(room.UpdateEntranceUnlockState("Attic"));
		Assert.True(door.Locked);
		Assert.True(room.UpdateEntranceUnlockState("Cellar"));
		Assert.False(door.Locked);
		Assert.False(door.GetComponent<NavMeshObstacle>().carving);
		Assert.Equal("Unlocked", door.GetComponent<Renderer>().material.name);

		// A DoorTrigger child of the unlocked door opens it when the player enters and closes it
		// when the player leaves.
		Collider trigger = new GameObject("DoorTrigger").AddComponent<BoxCollider>();
		trigger.transform.SetParent(door.transform);
		trigger.gameObject.AddComponent<DoorTrigger>();
		Send(player, "OnTriggerEnter", trigger);
		Assert.True(door.GetComponent<Animator>().GetBool("Open"));
		Send(player, "OnTriggerExit", trigger);
		Assert.False(door.GetComponent<Animator>().GetBool("Open"));
	}

	[Fact]
	public void UsingATeleporterRunsTheTransitionAndWarpsThePlayerKeepingItsOffset()
	{
		Game.Start();
		Teleporter teleporter = null;
		PlayerActor player = Game.Play("Two Brothers Case", () => teleporter = AddTeleporter(Build(), new Vector3(0f, 0f, 4f))).GetPlayer();
		TeleportTransition tt = Camera.main.GetComponent<TeleportTransition>();
		// Counts textures before the use, so the later check shows the transition leaves none
		// behind.
		int textures = Object.FindObjectsOfType<Texture2D>().Length;
		Click(teleporter.transform.position);
		Game.Run(0.5f);
		PointerDevice.Click(Actions()["Use"].gameObject);
		// Game.Until runs frames until the condition holds.
		Game.Until(() => tt.ReadyToTeleport());
		Assert.Equal(-35f, ((UnityEngine.Rendering.PostProcessing.LensDistortion)teleporter.originProfile.settings[0]).intensity.value);
		Game.Until(() => tt.IsTransitionDone());
		Assert.Equal(textures, Object.FindObjectsOfType<Texture2D>().Length);
		// The player stood at the interaction point, one unit beyond the teleporter.
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(30f, 0f, 31f)) < 0.2f, player.transform.position.ToString());
	}

	[Fact]
	public void ATeleporterInUseRefusesAnotherUseUntilItsTeleportHasEnded()
	{
		Game.Start();
		Teleporter teleporter = null;
		PlayerActor player = Game.Play("Two Brothers Case", () => teleporter = AddTeleporter(Build(), new Vector3(0f, 0f, 1f))).GetPlayer();
		// The second OnUse arrives 0.2 s into the first teleport and must not throw. The player
		// starts at the origin, one unit short of the teleporter at z = 1, so it lands at (30, 0,
		// 29).
		Assert.Equal(0, Game.Exceptions(() =>
		{
			teleporter.OnUse(player.gameObject);
			Game.Run(0.2f);
			teleporter.OnUse(player.gameObject);
			Game.Run(3f);
		}));
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(30f, 0f, 29f)) < 0.2f, player.transform.position.ToString());

		// At z = 28 the teleporter is one unit behind the player at z = 29, so the next use lands
		// the player at z = 30 + 1 = 31.
		teleporter.transform.position = new Vector3(30f, 0f, 28f);
		teleporter.OnUse(player.gameObject);
		Game.Run(3f);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(30f, 0f, 31f)) < 0.2f, player.transform.position.ToString());
	}

	[Fact]
	public void InputGoesToTheCameraAndThePlayerAsThePauseAndATextFieldAllow()
	{
		Game.Start();
		PlayerActor player = Game.Play("Two Brothers Case", () => Build()).GetPlayer();
		Transform cam = Game.gm.levelController.GetCamera().transform;
		Vector3 start = cam.position;
		// Holding the up arrow for half a second moves the camera forward by more than one unit.
		InputDevice.PressKey(KeyCode.UpArrow);
		Game.Run(0.5f);
		InputDevice.ReleaseKey(KeyCode.UpArrow);
		Game.Run(0.1f);
		Assert.True(cam.position.z > start.z + 1f, cam.position.ToString());

		// Typing in the console's field: keys are the field's, the mouse still works.
		Game.Press(KeyCode.BackQuote);
		PointerDevice.Click(GameObject.Find("ConsoleInput"));
		Assert.True(UI_InputField.InUse);
		start = cam.position;
		// While the field is in use, Escape does not pause and the held arrow does not move the
		// camera. Clicking the Ground object ends the field's use.
		InputDevice.PressKey(KeyCode.UpArrow);
		Game.Press(KeyCode.Escape);
		InputDevice.ReleaseKey(KeyCode.UpArrow);
		Assert.False(GameManager.GamePaused);
		Assert.Equal(start, cam.position);
		Click(new Vector3(2f, 0f, 2f));
		Game.Run(2f);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(2f, 0f, 2f)) < 0.2f, player.transform.position.ToString());
		PointerDevice.Click(GameObject.Find("Ground"));
		Assert.False(UI_InputField.InUse);

		// Paused, the world takes no clicks.
		Game.Press(KeyCode.Escape);
		Assert.True(GameManager.GamePaused);
		Game.Run(1f);
		// The click at (-2, 0, 2) during the pause is dropped: after resuming, the player stays at
		// (2, 0, 2).
		Click(new Vector3(-2f, 0f, 2f));
		Game.Press(KeyCode.Escape);
		Assert.False(GameManager.GamePaused);
		Game.Run(2f);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(2f, 0f, 2f)) < 0.2f, player.transform.position.ToString());
	}

	[Fact]
	public void TheCursorFollowsWhatIsHoveredUnlessItIsLocked()
	{
		Game.Start();
		Door door = null;
		NonPlayerActor npc = null;
		Game.Play("Two Brothers Case", () =>
		{
			door = AddDoor(Build(), new Vector3(-3f, 1f, 6f));
			GameObject go = new GameObject("Witness");
			go.transform.position = new Vector3(3f, 0.5f, 3f);
			go.AddComponent<BoxCollider>();
			go.AddComponent<NavMeshAgent>();
			go.AddComponent<cakeslice.Outline>().enabled = false;
			npc = go.AddComponent<NonPlayerActor>();
		});
		// Hover picks the cursor: speak over the witness, which also gets its outline, default
		// over bare ground, point over the door.
		Point(npc.transform.position);
		Assert.Equal("cursor_speak", Cursor.image.name);
		Assert.True(npc.GetComponent<cakeslice.Outline>().enabled);
		Point(new Vector3(0f, 0f, 2f));
		Assert.Equal("cursor_defualt", Cursor.image.name);
		Assert.False(npc.GetComponent<cakeslice.Outline>().enabled);
		Point(door.transform.position);
		Assert.Equal("cursor_point", Cursor.image.name);

		// While the cursor controller is locked, the cursor keeps its image whatever is hovered;
		// after unlocking, hover sets it again.
		Game.gm.cursorController.Lock();
		Point(npc.transform.position);
		Assert.Equal("cursor_point", Cursor.image.name);
		Game.gm.cursorController.Unlock();
		Point(new Vector3(0f, 0f, 2f));
		Assert.Equal("cursor_defualt", Cursor.image.name);
	}

	[Fact]
	public void WhileEditingTheKeysLeaveTheCameraAndAClickLeavesThePlayerButHoverStillOutlines()
	{
		Game.Start();
		Door door = null;
		PlayerActor player = Game.Play("Two Brothers Case", () => door = AddDoor(Build(), new Vector3(0f, 1f, 6f)), GameMode.Editing).GetPlayer();
		Transform cam = Game.gm.levelController.GetCamera().transform;
		Vector3 start = cam.position;
		// In editing mode the arrow keys leave the camera where it is and hovering still outlines
		// the door. A ground click leaves the player at the origin, and pointing away from the
		// door removes its outline.
		InputDevice.PressKey(KeyCode.UpArrow);
		Game.Run(0.5f);
		InputDevice.ReleaseKey(KeyCode.UpArrow);
		Assert.Equal(start, cam.position);

		Point(door.transform.position);
		Assert.True(door.GetComponent<cakeslice.Outline>().enabled);
		Click(new Vector3(3f, 0f, 3f));
		Game.Run(2f);
		Assert.Equal(Vector3.zero, player.transform.position);
		Assert.False(door.GetComponent<cakeslice.Outline>().enabled);
	}
}
