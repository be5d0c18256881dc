/*
 * Drives the editor's schedule panel against one actor that is built directly: two schedules, a
 * three-waypoint path, and a two-sample snapshot set for each schedule. Edit loads the level in
 * editing mode with Build as its scene builder and stores the panel and the actor in static
 * fields. The lookup helpers (Rows, Label, Sections, Items, Field) read those fields, so each test
 * loads a level first. Drag moves the mouse as a real drag would, at 10 UI units a second. The
 * tests then check both the panel's layout and the schedule data that edits write back, including
 * paste modes, path editing, the time marker and the time row.
 */
using System.Collections.Generic;
using System.Linq;
using Chronos;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The editor's schedule panel (jobs J50-J55): a level loaded for editing with one actor whose schedules the scene holds.
/// </summary>
public class ScheduleEditorTests
{
	/// <summary>
	/// Reassigned by every load. The lookups below filter by this panel.
	/// </summary>
	static UI_SchedulePanel panel;
	static RecordableActor gideon;

	/// <summary>The level in editing mode, chosen through the title's Edit.</summary>
	static void Edit()
	{
		Game.Start();
		Game.Play("Two Brothers Case", Build, GameMode.Editing);
		panel = Game.Panel<UI_SchedulePanel>(PanelGroupType.Editing, "schedule");
	}

	/// <summary>The level with one actor.</summary>
	static void Build()
	{
		LevelController lc = Level.Build();
		// Width and maximum zoom of the level's time line. The zoom test relies on maxZoom being
		// 3.
		lc.timelineWidth = 4000f;
		lc.maxZoom = 3f;
		gideon = Actor("Gideon", new Vector3(3, 0, 4));
	}

	/// <summary>
	/// An actor as the scene holds it: its animated model, its path and its two schedules, each with the set of snapshots
	/// recorded for it. Its alibi starts, walks to the door from 10 s to 20 s and talks at the table from 30 s to 40 s; its
	/// lie walks, then waits from 25 s to 30 s. The alibi's recording steps 1 m along x at 0 s and 15 s, the lie's along z.
	/// </summary>
	static RecordableActor Actor(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<NavMeshAgent>();
		GameObject model = new GameObject("Model");
		model.transform.SetParent(go.transform, false);
		model.AddComponent<Animator>();
		model.AddComponent<SimpleAnimation>();
		ActorScheduleController schedule = go.AddComponent<ActorScheduleController>();
		ScheduleData alibi = new ScheduleData { scheduleID = "Alibi", actorID = name, startPos = position };
		alibi.AddStartActionGroupToData();
		alibi.items.Add(new ScheduleActionGroupData("Walk", 10, 20, position, 1));
		alibi.items.Add(new ScheduleActionGroupData("Talk", 30, 40, position, 2));
		// The lie is marked index 1, matching its place in the list and its snapshot set.
		ScheduleData lie = new ScheduleData { scheduleID = "Lie", actorID = name, startPos = position, index = 1 };
		lie.AddStartActionGroupToData();
		lie.items.Add(new ScheduleActionGroupData("Walk", 10, 20, position, 1));
		lie.items.Add(new ScheduleActionGroupData("Wait", 25, 30, position, 2));
		schedule.scheduleDataList.AddRange(new[] { alibi, lie });
		WaypointData path = new WaypointData();
		path.waypoints.Add(new Waypoint("Start", position));
		path.waypoints.Add(new Waypoint("Door", position + new Vector3(0, 0, 4)));
		path.waypoints.Add(new Waypoint("Table", position + new Vector3(3, 0, 4)));
		schedule.waypointsList.Add(path);
		RecordableActor actor = go.AddComponent<RecordableActor>();
		// Fills private serialized fields by name, because the actor is not loaded from a scene.
		Scenes.Set(actor, "testimonyData", new TestimonyData());
		Scenes.Set(actor, "knowledgeDataContainers", new List<KnowledgeDataContainer>());
		actor.waypointController = TimelineScene.Path(name + " Path");
		LocalTimeline time = go.AddComponent<LocalTimeline>();
		// Runs on the global clock "Characters".
		time.mode = TimelineMode.Global;
		time.globalClockKey = "Characters";
		time.recordingDuration = 400f;
		// Set order follows schedule order: set 0 is the alibi's recording (along x) and set 1 is
		// the lie's (along z).
		time.snapshotDataList.Add(Recording(position, Vector3.right));
		time.snapshotDataList.Add(Recording(position, Vector3.forward));
		Scenes.Blank(actor);
		return actor;
	}

	/// <summary>Positions recorded at 0 s and 15 s, a step apart.</summary>
	static SnapshotData Recording(Vector3 start, Vector3 step)
	{
		SnapshotData data = new SnapshotData();
		data.times.AddRange(new[] { 0f, 15f });
		// For a start of (3, 0, 4) stepping along x, the positions are (4, 0, 4) at 0 s and (5, 0,
		// 4) at 15 s.
		data.transformSnapshots.Add(new TransformTimeline.Snapshot { position = start + step, rotation = Quaternion.identity });
		data.transformSnapshots.Add(new TransformTimeline.Snapshot { position = start + step * 2, rotation = Quaternion.identity });
		return data;
	}

	/// <summary>The editor panel's row group of an actor.</summary>
	static UI_ScheduleActionRowGroup Rows(string actor)
	{
		// Row groups from other panels, such as those left from an earlier level, are skipped by
		// checking the parent panel.
		return Object.FindObjectsOfType<UI_ScheduleActionRowGroup>().First(r => r.name == actor && r.GetComponentInParent<UI_SchedulePanel>() == panel);
	}

	static List<ScheduleActionGroupData> Items(int schedule = 0)
	{
		return gideon.scheduleController.scheduleDataList[schedule].items;
	}

	static UI_ScheduleActorLabel Label(string actor)
	{
		return Object.FindObjectsOfType<UI_ScheduleActorLabel>().First(l => l.ID == actor && l.GetComponentInParent<UI_SchedulePanel>() == panel);
	}

	static UI_ScheduleActorLabelSection[] Sections(string actor)
	{
		// Only instantiated sections end in "(Clone)", so the template is left out.
		return Label(actor).GetComponentsInChildren<UI_ScheduleActorLabelSection>(true).Where(s => s.name.EndsWith("(Clone)")).ToArray();
	}

	/// <summary>A blank placeholder that the scene gives a serialized reference is named after its field.</summary>
	static T Field<T>(Component owner, string name) where T : Component
	{
		// Looks only among direct children of the owner.
		return owner.transform.Find(name).GetComponent<T>();
	}

	/// <summary>Drags a handle by some seconds of the time line (10 UI units a second, at zoom 1) as the mouse does.</summary>
	static void Drag(System.Action start, System.Action end, float seconds)
	{
		// Presses at x = 500, moves by seconds × 10 units, and runs 0.1 s after each move so the
		// handle sees both positions.
		InputDevice.SetMousePosition(new Vector3(500, 100, 0));
		start();
		Game.Run(0.1f);
		InputDevice.SetMousePosition(new Vector3(500 + seconds * 10, 100, 0));
		Game.Run(0.1f);
		end();
	}

	[Fact]
	public void RowsShowEachActorsScheduleAndEditsWriteTheirTimesBack()
	{
		Edit();
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		UI_ScheduleActionGroup walk = rows.GetActionGroup(0, 1);
		Assert.Equal("Walk", walk.name);
		// The walk from 10 s to 20 s sits at 120 + 10 × 10 = 220 and is 10 × 10 = 100 wide.
		Assert.Equal(new Vector2(120 + 100, 0), walk.rectTransform.anchoredPosition);
		Assert.Equal(100, walk.rectTransform.sizeDelta.x);
		Assert.Equal(new[] { "Alibi", "Lie" }, Sections("Gideon").Select(s => Field<TMPro.TextMeshProUGUI>(s, "nameLabel").text));

		// Adding from the first row appends after the last group: the talk ends at 40, so the new
		// group spans 40 to 50. Its default id ends in a space.
		rows.FirstRow.OnAddClicked();
		Assert.Equal(new[] { "Start", "Walk", "Talk", "New Action Group " }, Items().Select(g => g.id));
		Assert.Equal(new[] { 40f, 50f }, new[] { Items()[3].startTime, Items()[3].endTime });

		// Dragging the right edge by 5 s stretches the walk from 10–20 to 10–25.
		Drag(walk.OnRightDragStart, walk.OnRightDragEnd, 5);
		Assert.Equal(new[] { 10f, 25f }, new[] { Items()[1].startTime, Items()[1].endTime });
		UI_ScheduleActionGroup talk = rows.GetActionGroup(0, 2);
		// The top handle moves the whole group by −3 s: the talk goes from 30–40 to 27–37, and its
		// first action's start follows to 27.
		Drag(talk.OnTopDragStart, talk.OnTopDragEnd, -3);
		Assert.Equal(new[] { 27f, 37f, 27f }, new[] { Items()[2].startTime, Items()[2].endTime, Items()[2].actions[0].startTime });

		// Inserting behind the walk fills the gap between 25 and 27 exactly.
		walk.OnInsertClicked();
		Assert.Equal(new[] { "Start", "Walk", "New Action Group ", "Talk", "New Action Group " }, Items().Select(g => g.id));
		Assert.Equal(new[] { 25f, 27f }, new[] { Items()[2].startTime, Items()[2].endTime });
		rows.GetActionGroup(0, 2).OnDeleteClicked();
		Assert.Equal(new[] { "Start", "Walk", "Talk", "New Action Group " }, Items().Select(g => g.id));
	}

	[Fact]
	public void AGroupLeftLastByADeleteInsertsAGroupBehindIt()
	{
		Edit();
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		rows.GetActionGroup(0, 2).OnDeleteClicked();
		// The walk keeps the insert button shown for the gap to the talk.
		Assert.True(Field<Button>(rows.GetActionGroup(0, 1), "insertBehindButton").gameObject.activeSelf);
		// With the talk gone, the insert after the walk appends a new last group.
		rows.GetActionGroup(0, 1).OnInsertClicked();
		Assert.Equal(new[] { "Start", "Walk", "New Action Group " }, Items().Select(g => g.id));
	}

	[Fact]
	public void AnActionAddedToAGroupStartsWhereThePreviousActionIs()
	{
		Edit();
		Rows("Gideon").GetActionGroup(0, 1).OnAddClicked();
		Assert.Equal(new[] { "Start Action", "New Action" }, Items()[1].actions.Select(a => a.label));
		// The new action takes over the previous action's position, (3, 0, 4).
		Assert.Equal(new Vector3(3, 0, 4), Items()[1].actions[1].position);
	}

	[Fact]
	public void AnElementStretchedPastItsMaximumShrinksItsNeighbourOnlyByWhatItGrew()
	{
		// An element 100 wide that may grow to 150, and 20 further on its neighbour, 200 wide.
		Game.Reset();
		// A pivot at the left edge makes anchoredPosition the element's start. Element 0 spans 0
		// to 100, and element 1 spans 120 to 320.
		StretchableElement[] row = new StretchableElement[2];
		for (int i = 0; i < 2; i++)
		{
			RectTransform rect = new GameObject("Element" + i).AddComponent<RectTransform>();
			rect.pivot = new Vector2(0, 0.5f);
			rect.anchoredPosition = new Vector2(i * 120, 0);
			rect.sizeDelta = new Vector2(100 + i * 100, 10);
			row[i] = rect.gameObject.AddComponent<StretchableElement>();
			row[i].maxSize = 150;
		}
		row[0].AssignNeighbours(null, row[1]);
		// Asks for +100 units, which the cap of 150 cuts to +50. The 20-unit gap absorbs part of
		// that, so the neighbour's start moves from 120 to 150 while its end stays at 320.
		Drag(row[0].OnRightDragStart, row[0].OnRightDragEnd, 10);
		Assert.Equal(new[] { 150f, 150f, 320f }, new[] { row[0].GetEndPoint().x, row[1].GetStartPoint().x, row[1].GetEndPoint().x });
	}

	[Fact]
	public void AStartGroupLaysOutEveryActionWhenItsNeighbourIsStretched()
	{
		Edit();
		// A start group holds a second action once another group's content is pasted onto it.
		Items()[0].actions.Add(new ScheduleActionData("Wait", 0, 0, 0));
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		UI_ScheduleActionGroup walk = rows.GetActionGroup(0, 1);
		// Pulling the walk's left edge 2 s earlier stretches the start group beside it, which must
		// then lay out both of its actions.
		Drag(walk.OnLeftDragStart, walk.OnLeftDragEnd, -2);
		Assert.Contains("Wait", rows.GetActionGroup(0, 0).GetComponentsInChildren<UI_ScheduleActionElement>().Select(e => e.name));
	}

	[Fact]
	public void SelectingAGroupShowsItInTheInspectorWhoseFieldsEditIt()
	{
		Edit();
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		PointerDevice.Click(rows.GetActionGroup(0, 1).gameObject);
		UI_ScheduleActionGroupInspector inspector = Field<UI_ScheduleActionGroupInspector>(panel, "inspector");
		UI_StringPropertyField name = Field<UI_StringPropertyField>(inspector, "nameField");
		Assert.Equal("Walk", Field<InputField>(name, "field").text);
		// The new name and a start of 12 s make the group 12 to 20, move its first action to 12,
		// and place the row at 120 + 12 × 10 = 240.
		name.OnValueSubmitted("Stroll");
		Field<UI_FloatPropertyField>(inspector, "startTimeField").OnValueSubmitted("12");
		Assert.Equal(new[] { 12f, 20f, 12f }, new[] { Items()[1].startTime, Items()[1].endTime, Items()[1].actions[0].startTime });
		Assert.Equal("Stroll", rows.GetActionGroup(0, 1).name);
		Assert.Equal(new Vector2(120 + 120, 0), rows.GetActionGroup(0, 1).rectTransform.anchoredPosition);

		UI_ScheduleActionInspector action = Actions(inspector)[0];
		action.OnLookPosToggle(true);
		FacingTargetMarker look = Field<FacingTargetMarker>(gideon.waypointController, "LookTarget");
		// The look marker's "Height" child shows the stored look position.
		Assert.Equal(Items()[1].actions[0].lookPos, look.transform.Find("Height").position);
		look.OnStartDrag(look.transform.position);
		look.SetPosition(new Vector3(7, 0, 9));
		look.OnEndDrag();
		// The marker is dragged along the ground to (7, 0, 9), but the stored look position is 2
		// higher. The inspector's field is refreshed to the new x.
		Assert.Equal(new Vector3(7, 2, 9), Items()[1].actions[0].lookPos);
		Assert.Equal("7", Field<InputField>(Field<UI_FloatPropertyField>(action, "lookPosXField"), "field").text);
	}

	static UI_ScheduleActionInspector[] Actions(UI_ScheduleActionGroupInspector inspector)
	{
		// Only instantiated action inspectors, which end in "(Clone)".
		return inspector.GetComponentsInChildren<UI_ScheduleActionInspector>().Where(a => a.name.EndsWith("(Clone)")).ToArray();
	}

	[Fact]
	public void TurningTowardATargetStoresTheTargetItIsGiven()
	{
		Edit();
		PointerDevice.Click(Rows("Gideon").GetActionGroup(0, 1).gameObject);
		Actions(Field<UI_ScheduleActionGroupInspector>(panel, "inspector"))[0].OnTurnPosToggle(true);
		// The target is seeded ahead of the action's waypoint, the door at (3, 0, 8), at head height.
		Assert.Equal(new Vector3(3, 2, 9), Items()[1].actions[0].turnPos);
		// The marker stands on the ground below the stored target, at y 0 instead of 2.
		Assert.Equal(new Vector3(3, 0, 9), Field<FacingTargetMarker>(gideon.waypointController, "TurnTarget").transform.position);
	}

	/// <summary>A schedule's groups and their times, as "id start-end".</summary>
	static string Times(int schedule)
	{
		// Skips the start group.
		return string.Join(", ", Items(schedule).Skip(1).Select(g => g.id + " " + g.startTime + "-" + g.endTime));
	}

	/// <summary>Right-clicks a group for the context menu, and picks one of its items.</summary>
	static void Menu(UI_ScheduleActionGroup group, System.Action<UI_ScheduleContextMenuPanel> item)
	{
		// The right-click must land on the group, or the menu would not belong to it.
		Assert.True(PointerDevice.Click(group.gameObject, PointerEventData.InputButton.Right));
		item(Field<UI_ScheduleContextMenuPanel>(panel, "contextMenu"));
	}

	[Fact]
	public void AGroupCopiedFromTheContextMenuIsPastedInEachMode()
	{
		Edit();
		// Expanding shows the second schedule's rows.
		Label("Gideon").OnExpand();
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		Menu(rows.GetActionGroup(0, 2), m => m.OnCopy());
		// The copied talk spans 30 to 40. Pasting time only moves the lie's walk to 30–40, keeps
		// its id, and pushes the wait to 40–45, keeping its 5 s length.
		Menu(rows.GetActionGroup(1, 1), m => m.OnPasteTimeOnly());
		Assert.Equal("Walk 30-40, Wait 40-45", Times(1));
		// A plain paste takes the content, Talk, but keeps the target's time, 40–45.
		Menu(rows.GetActionGroup(1, 2), m => m.OnPaste());
		Assert.Equal("Walk 30-40, Talk 40-45", Times(1));
		// Same length keeps the start and takes the copied 10 s, giving 40–50.
		Menu(rows.GetActionGroup(1, 2), m => m.OnPasteSameLength());
		Assert.Equal("Walk 30-40, Talk 40-50", Times(1));
		// Exact time takes both the content and 30–40. The copied alibi itself stays as it was.
		Menu(rows.GetActionGroup(1, 1), m => m.OnPasteExactTime());
		Assert.Equal("Talk 30-40, Talk 40-50", Times(1));
		Assert.Equal("Walk 10-20, Talk 30-40", Times(0));
	}

	[Fact]
	public void PastingWithSnapshotsReplaysThePastedSetOfTheSchedule()
	{
		Edit();
		Label("Gideon").OnExpand();
		// Selecting the lie replays its set, and at time 0 that puts the actor at the lie's first
		// sample, (3, 0, 5).
		Sections("Gideon")[1].OnToggle(true);
		Assert.Equal(new Vector3(3, 0, 5), gideon.transform.position);
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		Menu(rows.GetActionGroup(0, 1), m => m.OnCopy());
		// The alibi's walk spans 10 to 20, so only its 15 s sample, (5, 0, 4), replaces the lie's.
		// The lie's 0 s sample stays.
		Menu(rows.GetActionGroup(1, 1), m => m.OnPasteExactTimeAndSnapshot());
		// The lie keeps its own recording before the walk and takes the alibi's within it.
		Assert.Equal(new[] { new Vector3(3, 0, 5), new Vector3(5, 0, 4) }, gideon.time.snapshotDataList[1].transformSnapshots.Select(t => t.position));
		Assert.Equal(new Vector3(3, 0, 5), gideon.transform.position);
	}

	static string Names()
	{
		return string.Join(", ", Sections("Gideon").Select(x => Field<TMPro.TextMeshProUGUI>(x, "nameLabel").text));
	}

	static Vector3 Recorded(int set)
	{
		List<TransformTimeline.Snapshot> snapshots = gideon.time.snapshotDataList[set].transformSnapshots;
		// An empty set reads as zero, which shows that it was cleared.
		return snapshots.Count > 0 ? snapshots[0].position : Vector3.zero;
	}

	[Fact]
	public void AnActorsLabelAddsNamesDuplicatesShiftsAndDeletesItsSchedules()
	{
		Edit();
		UI_ScheduleActorLabel label = Label("Gideon");
		// A section a schedule, each clicked without switching testimonies (the editor hooks none up).
		Assert.Equal(2, label.GetComponentsInChildren<UI_ScheduleActorLabelSection>().Length);
		Assert.Equal(0, Game.Exceptions(() => PointerDevice.Click(Sections("Gideon")[1].gameObject)));
		// The added third schedule, first named Truth, keeps that name when renamed to Alibi,
		// which is already taken. A third snapshot set comes with it, and its row group has a
		// start group.
		label.OnAddScheduleData();
		Sections("Gideon")[2].OnNameChanged("Truth");
		Sections("Gideon")[2].OnNameChanged("Alibi");
		Assert.Equal(new[] { "Alibi", "Lie", "Truth" }, gideon.scheduleController.scheduleDataList.Select(d => d.scheduleID));
		Assert.Equal(3, gideon.time.snapshotDataList.Count);
		Assert.Equal(2, gideon.scheduleController.waypointsList.Count);
		Assert.NotNull(Rows("Gideon").GetActionGroup(2, 0));

		// The duplicate is appended after Truth as "Lie (Copy)". Shifting it up moves it to index
		// 2, and the 0.1 s run lets the sections rebuild.
		Sections("Gideon")[1].OnDuplicate();
		Sections("Gideon")[3].OnScheduleShiftUp();
		Game.Run(0.1f);
		Assert.Equal("Alibi, Lie, Lie (Copy), Truth", Names());
		// The copy carries the lie's recording, and its snapshot set moves with it to index 2.
		Assert.Equal(new Vector3(3, 0, 5), Recorded(2));
		// Clearing the copy's snapshots leaves the lie's own set untouched.
		Sections("Gideon")[2].OnDeleteSnapshot();
		Assert.Equal(new[] { new Vector3(3, 0, 5), Vector3.zero }, new[] { Recorded(1), Recorded(2) });
		// Deleting section 3 removes Truth.
		Sections("Gideon")[3].OnDelete();
		Game.Run(0.1f);
		Assert.Equal("Alibi, Lie, Lie (Copy)", Names());

		// Turning recording off clears the actor's allowRecording, and hiding waypoints removes
		// their markers.
		label.SetRecordingActive(false);
		label.SetWaypointVisible(false);
		Assert.False(gideon.time.allowRecording);
		Assert.Empty(gideon.waypointController.GetComponentsInChildren<WaypointMarker>());
	}

	[Fact]
	public void ADuplicatedSchedulesSnapshotsAreClearedApartFromTheOriginals()
	{
		Edit();
		// With two schedules, the duplicate lands at index 2.
		Sections("Gideon")[1].OnDuplicate();
		Sections("Gideon")[2].OnDeleteSnapshot();
		Assert.Equal(new[] { new Vector3(3, 0, 5), Vector3.zero }, new[] { Recorded(1), Recorded(2) });
	}

	static string Waypoints()
	{
		return string.Join(", ", gideon.waypointController.waypointData.waypoints.Select(w => w.label + " " + w.point.x + "," + w.point.z));
	}

	/// <summary>Each action's waypoint, in both schedules.</summary>
	static IEnumerable<int> WaypointIndices()
	{
		// Reads the first action's waypoint of every group across both schedules. Before editing,
		// they are 0, 1 and 2 in each schedule.
		return gideon.scheduleController.scheduleDataList.SelectMany(d => d.items).Select(g => g.actions[0].waypointIndex);
	}

	/// <summary>The map's label of each waypoint, named after the path and the waypoint's index.</summary>
	static MapLabelElement[] Labels()
	{
		MapLabelPanel labels = Game.Panel<MapLabelPanel>(PanelGroupType.WorldSpace, "maplabel");
		return labels.GetComponentsInChildren<MapLabelElement>(true).Where(l => l.name.StartsWith("Gideon Path")).ToArray();
	}

	[Fact]
	public void APathIsEditedOnTheMapAndTheSchedulesKeepTheirWaypoints()
	{
		Edit();
		WaypointController path = gideon.waypointController;
		Assert.Equal(3, path.GetComponentsInChildren<WaypointMarker>().Length);
		// A point clicked on the door-to-table segment is inserted as waypoint 2 at z 8, on the
		// segment, not at the clicked 8.3. The table becomes index 3, and the schedules' indices
		// are renumbered to match.
		path.GetComponentsInChildren<WaypointSegment>()[1].OnPointSelect(new Vector3(4.5f, 0, 8.3f));
		Assert.Equal("Start 3,4, Door 3,8, Point 2 4.5,8, Table 6,8", Waypoints());
		Assert.Equal(new[] { 0, 1, 3, 0, 1, 3 }, WaypointIndices());
		Assert.Equal(4, Labels().Length);

		path.GetComponentsInChildren<WaypointMarker>()[3].SetPosition(new Vector3(7, 0, 8));
		// A secondary select on the new point removes it, and the table's index drops back to 2.
		// The table was moved to (7, 0, 8) first, and the door's label is renamed Hall.
		path.GetComponentsInChildren<WaypointMarker>()[2].OnSelect(InteractionType.Secondary);
		Labels()[1].OnLabelTextChanged("Hall");
		Assert.Equal("Start 3,4, Hall 3,8, Table 7,8", Waypoints());
		Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, WaypointIndices());
		// After Clear and one update, only the first two waypoints remain, each with its map
		// label.
		path.OnClear();
		Game.Run(0.1f);
		Assert.Equal("Start 3,4, Hall 3,8", Waypoints());
		Assert.Equal(2, Labels().Length);
	}

	[Fact]
	public void DraggingTheTimeMarkerOfAZoomedReplayScrubsToTheTimeUnderTheMouse()
	{
		Edit();
		Game.Click("replayButton");
		// With maxZoom at 3, half the slider gives a time scale of 2.
		GameObject.Find("zoomSlider").GetComponent<Slider>().value = 0.5f;
		Assert.Equal(2f, panel.timeScale);
		UI_ScheduleCurTimeMarker marker = Field<UI_ScheduleCurTimeMarker>(panel, "curTimeMarker");
		// To 1500 px on a 1920 px screen, less the actor column (100) and the space left of the panel (910): 490 units,
		// the editor's 120 unit start and 12.5 s, each twice as wide.
		GameObject handle = GameObject.Find("curTimeMarker/dragTrigger");
		// Moves the mouse from 500 to 1500.
		Drag(() => PointerDevice.Down(handle), () => PointerDevice.Up(handle), 100);
		Assert.Equal(12.5f, Game.gm.timelineController.GetCurTime(), 3);
		Assert.Equal(490f, marker.rect.anchoredPosition.x, 3);
		// 12.5 s lies between the samples (4, 0, 4) at 0 s and (5, 0, 4) at 15 s, so x = 4 + 12.5
		// / 15 = 4 + 5/6.
		Assert.Equal(4f + 5f / 6f, gideon.transform.position.x, 3);
	}

	[Fact]
	public void TheTimeRowShowsEveryMarkerOfALongerRangeAfterAShorterOne()
	{
		Edit();
		UI_ScheduleTimeRow row = Field<UI_ScheduleTimeRow>(panel, "timeRow");
		// Marks world time over the level's day, then reloads the panel's data.
		row.GenerateMarkersInWorldTime(new Vector2Int { x = 6 }, new Vector2Int { x = 7 });
		panel.OnDataLoaded();
		// The level's 6:00 to 18:00, every 5 minutes.
		Assert.Equal(144, row.GetComponentsInChildren<UI_ScheduleTimeMarker>().Count(m => m.name.StartsWith("Time Marker")));
		// A second call with a longer range must show that range's markers, not stay at the count
		// from the first, shorter call.
		row.GenerateMarkersInEngineTime(0, 10, 5);
		row.GenerateMarkersInEngineTime(0, 20, 5);
		Assert.Equal(4, row.GetComponentsInChildren<UI_ScheduleTimeMarker>().Count(m => m.name.StartsWith("Time Marker")));
	}

	[Fact]
	public void APasteRefreshesTheRowsAfterALevelWithMoreActors()
	{
		// The first level's two labels outlast it, as the next level has one actor.
		Game.Start();
		// The first level has two actors. Clearing levelController lets the wait below detect the
		// next level's controller.
		Game.Play("Gluttony Case", () => { Build(); Actor("Ezra", new Vector3(6, 0, 4)); }, GameMode.Editing);
		Game.gm.levelController = null;
		UnityEngine.SceneManagement.SceneManager.RegisterSceneBuilder("Two Brothers Case", Build);
		Game.gm.OnLevelSelected("Two Brothers Case", GameMode.Editing, true, true);
		Game.Until(() => Game.gm.levelController != null, 30f);
		Game.Run(1f);
		PointerDevice.Click(GameObject.Find("Continue"));
		Game.Run(1f);
		// The panel is fetched again after the level change.
		panel = Game.Panel<UI_SchedulePanel>(PanelGroupType.Editing, "schedule");
		UI_ScheduleActionRowGroup rows = Rows("Gideon");
		Menu(rows.GetActionGroup(0, 2), m => m.OnCopy());
		// Pasting the talk's exact time onto the walk gives it 30–40 and pushes the old talk to
		// 40–50. This works only if the rows were rebuilt for the level with one actor.
		Menu(rows.GetActionGroup(0, 1), m => m.OnPasteExactTime());
		Assert.Equal("Talk 30-40, Talk 40-50", Times(0));
	}

	[Fact]
	public void AViewButtonTogglesItsSectionOnceAfterTheLevelsReferencesAreAssignedAgain()
	{
		Game.Start();
		MeshRenderer floor = null;
		Game.Play("Two Brothers Case", () =>
		{
			Build();
			LevelSectionController crypt = new GameObject("Crypt").AddComponent<LevelSectionController>();
			floor = new GameObject("Floor").AddComponent<MeshRenderer>();
			floor.transform.SetParent(crypt.transform);
			// The level gets one section, a crypt holding a floor renderer.
			Scenes.Set(Object.FindObjectOfType<LevelController>(), "sections", new List<LevelSectionController> { crypt });
		}, GameMode.Editing);
		ViewControlPanel view = new GameObject("viewControl").AddComponent<ViewControlPanel>();
		GameObject button = new GameObject("ViewButton");
		button.AddComponent<Button>();
		new GameObject("Label").AddComponent<Text>().transform.SetParent(button.transform);
		// The view button prefab needs a Button and a Text child for its label.
		Scenes.Set(view, "buttonPrefab", button);
		Scenes.Set(view, "buttonParent", view.gameObject.AddComponent<RectTransform>());
		// Each level loaded assigns the level's references to the panels again.
		view.AssignReferences(Game.gm, Game.um);
		view.AssignReferences(Game.gm, Game.um);
		// If both assignments had hooked a listener, one click would toggle twice and leave the
		// floor enabled.
		view.GetComponentInChildren<Button>().onClick.Invoke();
		Assert.False(floor.enabled);
	}
}
