using System.Collections.Generic;
using Chronos;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The objects every level scene holds, as a scene would: the tagged level, time-line and audio controllers, the
/// level's camera and the player. Tests add the actors and objects their job needs.
/// </summary>
static class Level
{
	public static LevelController Build(float duration = 60f)
	{
		GameObject level = new GameObject("Level");
		level.tag = "LevelController";
		GameObject cameraObject = new GameObject("Camera");
		Camera camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<cakeslice.OutlineEffect>();
		cameraObject.AddComponent<CameraMovementController>();
		LevelController lc = level.AddComponent<LevelController>();
		lc.ld = new LevelData { startTitle = "", startDescription = "", centralTimelineData = new CentralTimelineData { times = new List<float>() } };
		Scenes.Set(lc, "levelCamera", camera);
		lc.startTime = new Vector2Int { x = 6 };
		lc.endTime = new Vector2Int { x = 18 };

		GameObject timeline = new GameObject("Timeline");
		timeline.tag = "TimelineController";
		CentralTimeline central = timeline.AddComponent<CentralTimeline>();
		central.mode = TimelineMode.Global;
		central.globalClockKey = "Characters";
		central.timelineMaxDuration = duration;
		timeline.AddComponent<TimelineController>().centralTimeline = central;

		GameObject audio = new GameObject("Audio");
		audio.tag = "AudioController";
		AudioController ac = audio.AddComponent<AudioController>();
		ac.timeBasedComponents = new TimeBasedAudio[0];

		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<NavMeshAgent>();
		PlayerActor actor = player.AddComponent<PlayerActor>();
		Scenes.Blank(actor);
		// Only the witnesses follow waypoints; the player walks where it is sent.
		actor.waypointController.gameObject.SetActive(false);
		actor.waypointController = null;
		return lc;
	}

	/// <summary>An actor's dialogue asset holding the given nodes, as the scene's asset holds them.</summary>
	public static ActorDialogueContainer Dialogues(params DialogueNode[] nodes)
	{
		ActorDialogueContainer container = ScriptableObject.CreateInstance<ActorDialogueContainer>();
		List<StaticDialogueNode> assets = new List<StaticDialogueNode>();
		foreach (DialogueNode node in nodes)
		{
			StaticDialogueNode asset = ScriptableObject.CreateInstance<StaticDialogueNode>();
			asset.data = node;
			assets.Add(asset);
		}
		Scenes.Set(container, "nodes", assets);
		return container;
	}
}
