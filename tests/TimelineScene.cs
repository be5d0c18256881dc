using Chronos;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The level objects the time-line jobs need, as a scene holds them: actors with a schedule, a path and a local time
/// line on the "Characters" clock (the defaults of LocalTimeline.Reset), and the player with a time line.
/// </summary>
static class TimelineScene
{
	/// <summary>
	/// The editor on a level whose guard walks from the origin toward (10, 0, 0) from its first second to its fifth; its
	/// path goes on to (0, 0, 10).
	/// </summary>
	public static RecordableActor Editor(float duration = 10f, bool reset = true)
	{
		RecordableActor guard = null;
		Game.Start(reset: reset);
		Game.Play("Two Brothers Case", () =>
		{
			Build(duration);
			guard = Actor("Guard", Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(0f, 0f, 10f));
			guard.transform.rotation = Quaternion.LookRotation(Vector3.right);
			ScheduleActionGroupData walk = guard.GetComponent<ActorScheduleController>().scheduleDataList[0].AddActionGroupToData(1f, 5f, 1);
			walk.id = "Walk";
			walk.actions[0].waypointIndex = 1;
		}, GameMode.Editing);
		return guard;
	}

	/// <summary>Records for the given time through the recording panel, then turns to replay (paused at 0).</summary>
	public static void Record(float seconds)
	{
		Game.Click("recordButton");
		Game.Run(seconds);
		Game.Click("replayButton");
	}

	/// <summary>The level's objects (Level.Build), with the player's time line, which the timeline panel reads.</summary>
	public static LevelController Build(float duration = 60f)
	{
		LevelController lc = Level.Build(duration);
		PlayerActor player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerActor>();
		Clock(player.gameObject.AddComponent<LocalTimeline>());
		return lc;
	}

	/// <summary>An actor standing at the first point of its path, with one schedule of its start group.</summary>
	public static RecordableActor Actor(string name, params Vector3[] path)
	{
		GameObject go = new GameObject(name);
		go.transform.position = path[0];
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<Animator>();
		ActorScheduleController schedule = go.AddComponent<ActorScheduleController>();
		ScheduleData data = new ScheduleData(0) { actorID = name, scheduleID = "Default", startPos = path[0] };
		data.AddStartActionGroupToData();
		schedule.scheduleDataList.Add(data);
		WaypointData waypoints = new WaypointData();
		for (int i = 0; i < path.Length; i++) waypoints.waypoints.Add(new Waypoint("Point " + i, path[i]));
		schedule.waypointsList.Add(waypoints);

		LocalTimeline time = Clock(go.AddComponent<LocalTimeline>());

		RecordableActor actor = go.AddComponent<RecordableActor>();
		actor.time = time;
		actor.waypointController = Path(name + " Path");
		Scenes.Blank(actor);
		// No line of sight, so none is recorded.
		actor.losController.gameObject.SetActive(false);
		actor.losController = null;
		return actor;
	}

	/// <summary>A recorded set as the scene holds it: a walk along the direction at 1 a second, sampled every half second for 4 s.</summary>
	public static void Walked(LocalTimeline time, int set, Vector3 direction)
	{
		for (int i = 0; i <= 8; i++)
		{
			time.snapshotDataList[set].times.Add(i * 0.5f);
			time.snapshotDataList[set].transformSnapshots.Add(new TransformTimeline.Snapshot { position = direction * i * 0.5f, rotation = Quaternion.identity });
		}
	}

	/// <summary>The defaults LocalTimeline.Reset gives in the editor: the "Characters" clock, 400 s and one snapshot set.</summary>
	public static LocalTimeline Clock(LocalTimeline time)
	{
		time.mode = TimelineMode.Global;
		time.globalClockKey = "Characters";
		time.recordingDuration = 400f;
		time.AddNewSnapshotData();
		return time;
	}

	/// <summary>An actor's path as the scene holds it: the line, the marker and segment prefabs and the two facing targets.</summary>
	internal static WaypointController Path(string name)
	{
		WaypointController wc = new GameObject(name).AddComponent<WaypointController>();
		Scenes.Set(wc, "lineRenderer", wc.gameObject.AddComponent<LineRenderer>());
		GameObject marker = new GameObject("Waypoint");
		marker.AddComponent<MeshRenderer>();
		marker.AddComponent<SphereCollider>();
		marker.AddComponent<WaypointMarker>();
		marker.SetActive(false);
		Scenes.Set(wc, "waypointPrefab", marker);
		GameObject segment = new GameObject("Segment");
		segment.AddComponent<BoxCollider>();
		segment.AddComponent<WaypointSegment>();
		segment.SetActive(false);
		Scenes.Set(wc, "waypointSegmentPrefab", segment);
		Scenes.Set(wc, "lookTarget", Target("LookTarget", wc.transform));
		Scenes.Set(wc, "turnTarget", Target("TurnTarget", wc.transform));
		return wc;
	}

	static FacingTargetMarker Target(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		go.AddComponent<BoxCollider>();
		FacingTargetMarker target = go.AddComponent<FacingTargetMarker>();
		GameObject ground = new GameObject("Ground");
		ground.transform.SetParent(go.transform);
		ground.AddComponent<MeshRenderer>();
		GameObject height = new GameObject("Height");
		height.transform.SetParent(go.transform);
		height.AddComponent<SphereCollider>();
		height.AddComponent<MeshRenderer>();
		Scenes.Set(target, "groundMarker", ground);
		Scenes.Set(target, "targetMarker", height);
		return target;
	}
}
