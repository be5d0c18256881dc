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
	static LevelController Build()
	{
		LevelController lc = Level.Build();
		lc.minZoom = 4f;
		lc.maxZoom = 16f;
		lc.GetCamera().transform.rotation = Quaternion.Euler(50f, 0f, 0f);
		// The player walks no waypoints of its own.
		GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerActor>().waypointController = null;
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
		Scenes.Blank(door);
		RoomController rc = room.AddComponent<RoomController>();
		Scenes.Set(rc, "entranceDoor", door);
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

	/// <summary>The action menu's shown buttons by label.</summary>
	static Dictionary<string, Button> Actions()
	{
		var buttons = new Dictionary<string, Button>();
		foreach (Button b in Game.Panel<PlayerActionPanel>(PanelGroupType.HUD, "playerAction").GetComponentsInChildren<Button>())
			buttons[b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text] = b;
		return buttons;
	}

	/// <summary>Moves the mouse onto the world point, as seen by the level's camera.</summary>
	static void Point(Vector3 world)
	{
		PointerDevice.Exit();
		InputDevice.SetMousePosition(Game.gm.levelController.GetCamera().WorldToScreenPoint(world));
		InputDevice.SetMouseDelta(new Vector2(1f, 0f));
		EngineLoop.Step(1f / 30f);
	}

	static void Click(Vector3 world, int button = 0)
	{
		Point(world);
		InputDevice.PressMouse(button);
		EngineLoop.Step(1f / 30f);
		InputDevice.ReleaseMouse(button);
		EngineLoop.Step(1f / 30f);
	}

	[Fact]
	public void AClickOnTheGroundSendsThePlayerThere()
	{
		Game.Start();
		PlayerActor player = Game.Play("Two Brothers Case", () => Build()).GetPlayer();
		Click(new Vector3(3f, 0f, 4f));
		Game.Run(4f);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(3f, 0f, 4f)) < 0.2f, player.transform.position.ToString());
	}

	[Fact]
	public void HoveringADoorOutlinesItAndItsOpenActionWalksThePlayerThereAndOpensIt()
	{
		Game.Start();
		Door door = null;
		PlayerActor player = Game.Play("Two Brothers Case", () => door = AddDoor(Build(), new Vector3(0f, 1f, 6f))).GetPlayer();
		bool opened = false;
		door.open.AddListener(() => opened = true);

		Point(door.transform.position);
		Assert.True(door.GetComponent<cakeslice.Outline>().enabled);
		Assert.Equal("cursor_point", Cursor.image.name);
		Click(door.transform.position);
		Game.Run(0.5f);
		PlayerActionPanel panel = Game.Panel<PlayerActionPanel>(PanelGroupType.HUD, "playerAction");
		Assert.True(panel.IsVisible());
		Assert.Equal(new[] { "Open" }, Actions().Keys);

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
}
