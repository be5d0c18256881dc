using System.Collections.Generic;
using Chronos;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class InterrogationTests
{
	// Miriam's alibi: at home, praying, asleep. Her second schedule (what she did instead of sleeping) is revealed by
	// the reply to the bloody knife, which contradicts her sleep.
	static ScheduleData Alibi()
	{
		return Schedule("Alibi", Group("Start", 0, 0, "I was at home.", ""), Group("Pray", 1, 20, "I prayed.", "VO_Pray"),
			Group("Sleep", 21, 60, "I slept.", "VO_Sleep"));
	}

	static ScheduleData Schedule(string id, params ScheduleActionGroupData[] groups)
	{
		return new ScheduleData { scheduleID = id, actorID = "Miriam", items = new List<ScheduleActionGroupData>(groups) };
	}

	static ScheduleActionGroupData Group(string id, float start, float end, string text, string vo)
	{
		return new ScheduleActionGroupData { id = id, startTime = start, endTime = end, text = text, voiceClipID = vo };
	}

	static DialogueNode Node(string id, params string[] lines)
	{
		DialogueNode node = new DialogueNode(id);
		foreach (string line in lines) node.lines.Add(new DialogueLine(line) { transitionType = EventTransitionType.Immediate, audioEventID = "", voiceOverID = "" });
		return node;
	}

	static RecordableActor Witness(string name, List<ScheduleData> schedules, params DialogueNode[] nodes)
	{
		GameObject go = new GameObject(name);
		ActorScheduleController schedule = go.AddComponent<ActorScheduleController>();
		RecordableActor actor = go.AddComponent<RecordableActor>();
		LocalTimeline time = go.AddComponent<LocalTimeline>();
		time.mode = TimelineMode.Global;
		time.globalClockKey = "Characters";
		time.recordingDuration = 60f;
		schedule.scheduleDataList = schedules;
		foreach (ScheduleData s in schedules) time.snapshotDataList.Add(new SnapshotData());
		ActorDialogueContainer container = ScriptableObject.CreateInstance<ActorDialogueContainer>();
		List<StaticDialogueNode> assets = new List<StaticDialogueNode>();
		foreach (DialogueNode node in nodes)
		{
			StaticDialogueNode asset = ScriptableObject.CreateInstance<StaticDialogueNode>();
			asset.data = node;
			assets.Add(asset);
		}
		Scenes.Set(container, "nodes", assets);
		actor.dialogueContainer = container;
		return actor;
	}

	static LevelController Play(System.Action build)
	{
		Game.Start();
		return Game.Play("Gluttony Case", () =>
		{
			Level.Build();
			GameObject audio = new GameObject("MasterAudio");
			audio.AddComponent<MasterAudio>();
			new GameObject("VoiceOver").AddComponent<AudioSource>().transform.SetParent(audio.transform);
			build();
		});
	}

	static string VoiceOver()
	{
		AudioSource vo = GameObject.Find("VoiceOver").GetComponent<AudioSource>();
		return vo.clip != null ? vo.clip.name : "";
	}

	static string Lines()
	{
		List<string> lines = new List<string>();
		foreach (UI_DialogueSlot slot in Object.FindObjectsOfType<UI_DialogueSlot>()) lines.Add(slot.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
		return string.Join("|", lines);
	}

	[Fact]
	public void AskingAWitnessReplaysItsAlibiWithTextAndVoiceAndPausesAtEachStatement()
	{
		Play(() => Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello.")));
		GameManager gm = Game.gm;
		TimelineController tc = gm.timelineController;
		gm.settingsController.SetTestimonyAutoPause(true);

		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		Assert.True(gm.interrogationController.TestimonyActive);
		Assert.Contains("Hello.", Lines());
		Assert.Contains("I was at home.", Lines());
		Assert.False(tc.IsPaused);

		// The next statement stops the testimony; it is told, with its voice, when the player plays on.
		Game.Until(() => tc.IsPaused);
		Assert.InRange(tc.GetCurTime(), 1f, 1.1f);
		Assert.DoesNotContain("I prayed.", Lines());
		Game.Press(KeyCode.Space);
		Assert.False(tc.IsPaused);
		Assert.Contains("I prayed.", Lines());
		Assert.Equal("VO_Pray", VoiceOver());

		Game.Press(KeyCode.Space);
		float paused = tc.GetCurTime();
		Game.Run(1f);
		Assert.Equal(paused, tc.GetCurTime());
		Game.Press(KeyCode.Space);
		Game.Run(1f);
		Assert.True(tc.GetCurTime() > paused);

		Game.Until(() => tc.IsPaused);
		Game.Press(KeyCode.Space);
		Assert.Contains("I slept.", Lines());
		Assert.Equal("VO_Sleep", VoiceOver());

		// At its end the testimony stands still, every statement seen.
		Game.Until(() => tc.IsPaused, 60f);
		Assert.Equal(tc.GetTotalTime(), tc.GetCurTime(), 1);
		Assert.True(gm.interrogationController.TestimonyActive);
		Assert.True(Object.FindObjectOfType<RecordableActor>().scheduleController.AllAlibiSeen());
	}
}
