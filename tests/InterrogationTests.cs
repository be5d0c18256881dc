/*
 * Plays a case's interrogation from start to end. It covers the testimony replayed on the timeline
 * with text, voice and auto-pause; schedules revealed and merged; corroboration and
 * contradictions; the accusation, the sanctum and the exorcism; and restoring from the autosave.
 * Helpers build schedules, dialogue nodes, knowledge and actors. Play builds the level, adds its
 * knowledge and an audio object, then runs the test's own build step. The tests drive dialogue
 * calls, key presses and pointer clicks, advance time, and read the dialogue slots, the voice-over
 * clip and controller state.
 */
using System.Collections.Generic;
using Chronos;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class InterrogationTests
{
	// Miriam's alibi: at home, praying, asleep. Her second schedule (what she did instead of sleeping) is revealed by
	// the reply to the bloody knife, which contradicts her sleep.
	static ScheduleData Alibi()
	{
		// Three statements, at time 0, from 1 to 10 and from 11 to 30; the first has no voice
		// clip.
		return Schedule("Miriam", "Alibi", Group("Start", 0, 0, "I was at home.", ""), Group("Pray", 1, 10, "I prayed.", "VO_Pray"),
			Group("Sleep", 11, 30, "I slept.", "VO_Sleep"));
	}

	static ScheduleData Schedule(string actor, string id, params ScheduleActionGroupData[] groups)
	{
		return new ScheduleData { scheduleID = id, actorID = actor, items = new List<ScheduleActionGroupData>(groups) };
	}

	// Where the actor stands at each time of a recorded schedule.
	static SnapshotData Snapshots(Vector3 position, params float[] times)
	{
		// Adds one snapshot per time, all at the same position. For example, Snapshots(p, 11, 30)
		// holds the actor at p from 11 to 30.
		SnapshotData data = new SnapshotData();
		foreach (float t in times)
		{
			data.times.Add(t);
			data.transformSnapshots.Add(new TransformTimeline.Snapshot { position = position, rotation = Quaternion.identity });
		}
		return data;
	}

	static ScheduleActionGroupData Group(string id, float start, float end, string text, string vo)
	{
		return new ScheduleActionGroupData { id = id, startTime = start, endTime = end, text = text, voiceClipID = vo };
	}

	static DialogueNode Node(string id, params string[] lines)
	{
		DialogueNode node = new DialogueNode(id);
		// Every line uses the Immediate transition and has empty audio and voice-over IDs.
		foreach (string line in lines) node.lines.Add(new DialogueLine(line) { transitionType = EventTransitionType.Immediate, audioEventID = "", voiceOverID = "" });
		return node;
	}

	static RecordableActor Witness(string name, List<ScheduleData> schedules, params DialogueNode[] nodes)
	{
		// The actor's clock follows the global Characters clock and records 60 seconds. Its
		// snapshot list gets one empty entry per schedule, so snapshotDataList[i] lines up with
		// scheduleDataList[i]; tests replace entries by that index.
		GameObject go = new GameObject(name);
		ActorScheduleController schedule = go.AddComponent<ActorScheduleController>();
		RecordableActor actor = go.AddComponent<RecordableActor>();
		LocalTimeline time = go.AddComponent<LocalTimeline>();
		time.mode = TimelineMode.Global;
		time.globalClockKey = "Characters";
		time.recordingDuration = 60f;
		schedule.scheduleDataList = schedules;
		foreach (ScheduleData s in schedules) time.snapshotDataList.Add(new SnapshotData());
		actor.dialogueContainer = Level.Dialogues(nodes);
		return actor;
	}

	static KnowledgeDataContainer Knowledge(string id, KnowledgeType type)
	{
		// The knowledge has one known element with ID 0, the element the confession's knowledge
		// pairs refer to.
		KnowledgeDataContainer container = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
		container.data = new KnowledgeData { id = id, name = id, longName = "", type = type };
		container.data.elements.Add(new KnowledgeElement { id = "0", description = id, isKnown = true });
		return container;
	}

	// The level holds its knowledge (the bloody knife, the rosary, the bread, envy and two daemons) and the voice-over's
	// playlist; the test adds its actors.
	static LevelController Play(System.Action build, bool newGame = true)
	{
		// With newGame false, the caller has already started the game, and Game.Play is told not
		// to begin a new one.
		if (newGame) Game.Start();
		return Game.Play("Gluttony Case", () =>
		{
			LevelController lc = Level.Build(30f);
			Scenes.Set(lc, "knowledgeDataContainers", new List<KnowledgeDataContainer> { Knowledge("Knife", KnowledgeType.Physical),
				Knowledge("Rosary", KnowledgeType.Physical), Knowledge("Bread", KnowledgeType.Physical), Knowledge("Envy", KnowledgeType.Psychological),
				Knowledge("Leviathan", KnowledgeType.Daemon), Knowledge("Mammon", KnowledgeType.Daemon) });
			// VoiceOver() finds the voice-over source by this name, as a child of the audio
			// object.
			GameObject audio = new GameObject("MasterAudio");
			audio.AddComponent<MasterAudio>();
			new GameObject("VoiceOver").AddComponent<AudioSource>().transform.SetParent(audio.transform);
			build();
		}, GameMode.Gameplay, newGame);
	}

	static string VoiceOver()
	{
		// Returns the clip's name, or an empty string when no clip is assigned.
		AudioSource vo = GameObject.Find("VoiceOver").GetComponent<AudioSource>();
		return vo.clip != null ? vo.clip.name : "";
	}

	static string Lines()
	{
		List<string> lines = new List<string>();
		// Joins the text of every slot, inactive ones included, with |, so that Contains can look
		// for a line across all slots.
		foreach (UI_DialogueSlot slot in Game.um.GetComponentsInChildren<UI_DialogueSlot>(true)) lines.Add(slot.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
		return string.Join("|", lines);
	}

	[Fact]
	public void AskingAWitnessReplaysItsAlibiWithTextAndVoiceAndPausesAtEachStatement()
	{
		Play(() => Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello.")));
		GameManager gm = Game.gm;
		TimelineController tc = gm.timelineController;
		// With auto-pause on, the timeline stops as each statement begins and waits for Space.
		gm.settingsController.SetTestimonyAutoPause(true);

		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		Assert.True(gm.interrogationController.TestimonyActive);
		// Half a second in, the intro and the statement at time 0 are both shown, and the timeline
		// is running.
		Assert.Contains("Hello.", Lines());
		Assert.Contains("I was at home.", Lines());
		Assert.False(tc.IsPaused);

		// The next statement stops the testimony; it is told, with its voice, when the player plays on.
		Game.Until(() => tc.IsPaused);
		// The prayer statement begins at 1, so the pause falls between 1 and 1.1.
		Assert.InRange(tc.GetCurTime(), 1f, 1.1f);
		Assert.DoesNotContain("I prayed.", Lines());
		Game.Press(KeyCode.Space);
		Assert.False(tc.IsPaused);
		Assert.Contains("I prayed.", Lines());
		Assert.Equal("VO_Pray", VoiceOver());

		// Space also pauses and resumes between statements: one second while paused leaves the
		// time unchanged.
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
		Game.Until(() => tc.IsPaused, 30f);
		Assert.Equal(tc.GetTotalTime(), tc.GetCurTime(), 1);
		Assert.True(gm.interrogationController.TestimonyActive);
		Assert.True(Object.FindObjectOfType<RecordableActor>().scheduleController.AllAlibiSeen());
	}

	[Fact]
	public void WithVoiceOversOffAStatementToldAfterItsPauseHasNoVoice()
	{
		Play(() => Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello.")));
		TimelineController tc = Game.gm.timelineController;
		Game.gm.settingsController.SetTestimonyAutoPause(true);
		// PlayVoiceOvers is static and outlives the test, so the finally block sets it back for
		// the tests that follow.
		GameManager.PlayVoiceOvers = false;
		try
		{
			Game.gm.dialogueController.StartDialogue("Miriam");
			Game.Run(0.5f);
			Game.Until(() => tc.IsPaused);
			Game.Press(KeyCode.Space);
			Assert.Contains("I prayed.", Lines());
			Assert.Equal("", VoiceOver());
		}
		finally { GameManager.PlayVoiceOvers = true; }
	}

	[Fact]
	public void WithoutAutoPauseEachStatementIsToldAsItBeginsAndPausingTheGameStopsTheTestimony()
	{
		Play(() => Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello.")));
		GameManager gm = Game.gm;
		TimelineController tc = gm.timelineController;
		gm.settingsController.SetTestimonyAutoPause(false);
		gm.dialogueController.StartDialogue("Miriam");
		Game.Until(() => Lines().Contains("I prayed."));
		Assert.False(tc.IsPaused);
		Assert.Equal("VO_Pray", VoiceOver());

		// After Escape is pressed twice, the game is unpaused, yet the testimony's time stays put
		// over the next second.
		Game.Press(KeyCode.Escape);
		Game.Press(KeyCode.Escape);
		Assert.False(GameManager.GamePaused);
		float stopped = tc.GetCurTime();
		Game.Run(1f);
		Assert.Equal(stopped, tc.GetCurTime());
	}

	[Fact]
	public void AnotherWitnessTestimonyPlaysFromItsStartAfterOneHasPlayedToItsEnd()
	{
		Play(() =>
		{
			Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello."));
			Witness("Gideon", new List<ScheduleData> { Schedule("Gideon", "Alibi", Group("Start", 0, 0, "I kept watch.", "")) }, Node("Gideon_Intro", "Yes?"));
		});
		TimelineController tc = Game.gm.timelineController;
		Game.gm.settingsController.SetTestimonyAutoPause(false);
		Game.gm.dialogueController.StartDialogue("Miriam");
		// With auto-pause off, Until waits up to 40 seconds for the first testimony to reach its
		// total time.
		Game.Until(() => tc.GetCurTime() >= tc.GetTotalTime(), 40f);

		Game.gm.dialogueController.StartDialogue("Gideon");
		Game.Run(1f);
		// One second into the second testimony, the time is between 0.5 and 1.5. This shows it
		// started near 0 rather than where the first one stopped.
		Assert.InRange(tc.GetCurTime(), 0.5f, 1.5f);
	}

	[Fact]
	public void TheExitEndsTheTestimonyAndTalkingAgainReplaysItInTheDialogueBox()
	{
		Play(() => Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello.")));
		GameManager gm = Game.gm;
		UI_DialoguePanel dialogue = Game.Panel<UI_DialoguePanel>(PanelGroupType.HUD, "dialogue");
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);

		// The exit button ends the testimony, hides the dialogue and gives world interaction back.
		Game.Click("ExitTestimony");
		Game.Run(0.5f);
		Assert.False(gm.interrogationController.TestimonyActive);
		Assert.False(dialogue.IsVisible());
		Assert.True(gm.inputController.allowWorldSpaceInteraction);

		// Her intro done, talking to her again goes straight to her testimony, told in the dialogue box.
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		Assert.True(gm.interrogationController.TestimonyActive);
		Assert.True(dialogue.IsVisible());
	}

	[Fact]
	public void RevealedSchedulesMergeIntoTheAlibiAndOtherWitnessesCorroborateIt()
	{
		RecordableActor miriam = null;
		DialogueNode night = Node("Miriam_Night", "Fine, I went out.");
		// The reply targets the Sleep group and activates the witness's schedule at index 1, the
		// night.
		night.targetActionGroupID = "Sleep";
		night.testimonyToActivate.Add(new TestimonyDataElement { actorID = "Miriam", scheduleIndex = 1 });
		// A third schedule, witnessed by the second actor, repeats the Pray group with the same
		// times. Once that actor's testimony is seen, the matching Pray is verified.
		ScheduleData seen = Schedule("Miriam", "SeenByGideon", Group("Pray", 1, 10, "", ""));
		seen.witnessID = "Gideon";
		Play(() =>
		{
			miriam = Witness("Miriam", new List<ScheduleData> { Alibi(), Schedule("Miriam", "Night", Group("Sneak", 11, 20, "I sneaked out.", ""),
				Group("Return", 21, 30, "I came back.", "")), seen }, Node("Miriam_Intro", "Hello."), night);
			// Schedule 0 records the actor at the origin from 0 to 30; schedule 1 records it at
			// (5, 0, 0) from 11 to 30.
			miriam.GetComponent<LocalTimeline>().snapshotDataList[0] = Snapshots(Vector3.zero, 0, 30);
			miriam.GetComponent<LocalTimeline>().snapshotDataList[1] = Snapshots(new Vector3(5, 0, 0), 11, 30);
			Witness("Gideon", new List<ScheduleData> { Schedule("Gideon", "Alibi", Group("Start", 0, 0, "I kept watch.", ""),
				Group("Watch", 1, 30, "I watched the house.", "")) }, Node("Gideon_Intro", "Yes?"));
		});
		GameManager gm = Game.gm;
		InterrogationController ic = gm.interrogationController;
		ActorScheduleController schedule = miriam.scheduleController;

		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		Assert.False(schedule.activeTimelineData.items.Find(g => g.id == "Pray").corroborated);

		// A reply that reveals her night replaces her sleep, in the statements and the recording, and ends the testimony.
		gm.dialogueController.OnDialogueLinkSelected("Miriam_Night", "the night");
		Game.Run(0.5f);
		Assert.False(ic.TestimonyActive);
		// Sleep, the reply's target, is swapped for the night's two groups, so four groups are
		// left.
		Assert.Equal(new[] { "Start", "Pray", "Sneak", "Return" }, schedule.activeTimelineData.items.ConvertAll(g => g.id));
		Assert.True(schedule.TestimonyUpdated);
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		// At time 15, inside Sneak, the actor stands where the night's recording puts it.
		gm.timelineController.SetTime(15f);
		Assert.Equal(new Vector3(5, 0, 0), miriam.transform.position);

		// Gideon's testimony, once seen, corroborates what he saw of her.
		gm.dialogueController.StartDialogue("Gideon");
		Game.Run(0.5f);
		Assert.Equal("Gideon", ic.dialogueActor.name);
		Assert.True(schedule.activeTimelineData.items.Find(g => g.id == "Pray").IsVerified);
		// Sneak has no group of the same ID in the witnessed schedule, so it stays uncorroborated.
		Assert.False(schedule.activeTimelineData.items.Find(g => g.id == "Sneak").corroborated);

		// Her label's section in the schedule switches back to her testimony.
		Transform label = System.Array.Find(Object.FindObjectsOfType<UI_ScheduleActorLabel>(), l => l.ID == "Miriam").transform;
		// The label's cloned section template is the clickable part that selects the actor's
		// schedule.
		Assert.True(PointerDevice.Click(label.Find("labelSectionTemplate(Clone)").gameObject));
		Game.Run(0.5f);
		Assert.Equal(miriam, ic.dialogueActor);
		Assert.True(ic.TestimonyActive);
		Assert.True(schedule.isPrimarySchedule);
	}

	static void Present(string knowledgeID)
	{
		// The player presents what the notebook holds.
		Game.gm.knowledgeController.AddKnowledgeList(new List<string> { knowledgeID }, null);
		// The knowledge is added first so that it is in the notebook; it is then selected in the
		// knowledge panel, and half a second passes before Present is clicked.
		Game.Panel<UI_KnowledgePanel>(PanelGroupType.HUD, "knowledge").OnKnowledgeSelected(knowledgeID);
		Game.Run(0.5f);
		PointerDevice.Click(GameObject.Find("Present"));
	}

	[Fact]
	public void EvidenceAgainstAStatementContradictsItAndWrongEvidenceFails()
	{
		RecordableActor miriam = null;
		DialogueNode knife = Node("Miriam_Knife", "Alright, I went out.");
		knife.testimonyToActivate.Add(new TestimonyDataElement { actorID = "Miriam", scheduleIndex = 1 });
		Play(() =>
		{
			ScheduleData alibi = Alibi();
			// items[2] is the Sleep group. The knife contradicts it, and the reply it triggers
			// activates schedule 1.
			alibi.items[2].contradictingKnowledgeIDs.Add("Knife");
			alibi.items[2].contradictingDialogueIDs.Add("Miriam_Knife");
			miriam = Witness("Miriam", new List<ScheduleData> { alibi, Schedule("Miriam", "Night", Group("Sneak", 11, 30, "I sneaked out.", "")) },
				Node("Miriam_Intro", "Hello."), knife, Node("Miriam_Contradict_Fail", "That proves nothing."));
		});
		GameManager gm = Game.gm;
		InterrogationController ic = gm.interrogationController;
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);

		Present("Knife");
		Game.Run(0.5f);
		Assert.True(Game.Panel<ContradictionPanel>(PanelGroupType.HUD, "contradiction").IsVisible());
		Assert.Contains("Miriam_Knife", ic.ContradictionsTriggered);
		// Four seconds later, the reply is shown, the night's Sneak has replaced Sleep, and the
		// mode is back to testimony, with no question pending.
		Game.Run(4f);
		Assert.Contains("Alright, I went out.", Lines());
		Assert.Equal(new[] { "Start", "Pray", "Sneak" }, miriam.scheduleController.activeTimelineData.items.ConvertAll(g => g.id));
		Assert.Equal(InterrogationMode.Testimony, ic.Mode);
		Assert.False(ic.IsAsking);

		// The bread contradicts nothing, so the actor's Contradict_Fail node answers and no
		// contradiction is added.
		Present("Bread");
		Game.Run(0.5f);
		Assert.Contains("That proves nothing.", Lines());
		Assert.Single(ic.ContradictionsTriggered);
	}

	[Fact]
	public void AWitnessWhoInsistsKeepsTheStatementInConflictAndTheSameEvidenceThenFails()
	{
		RecordableActor miriam = null;
		Play(() =>
		{
			ScheduleData alibi = Alibi();
			// The ID has spaces around it, yet presenting Rosary still matches it.
			alibi.items[1].contradictingKnowledgeIDs.Add(" Rosary ");
			alibi.items[1].contradictingDialogueIDs.Add("Miriam_Rosary");
			// The statement is specific and has the rosary as its physical truth, so it is
			// expected to end verified once it is in conflict.
			alibi.items[1].truthOfSpecificity = true;
			alibi.items[1].truthOfPhysicialityEvidenceID = "Rosary";
			miriam = Witness("Miriam", new List<ScheduleData> { alibi }, Node("Miriam_Intro", "Hello."), Node("Miriam_Rosary", "I did pray!"),
				Node("Miriam_Contradict_Fail", "That proves nothing."));
		});
		GameManager gm = Game.gm;
		ContradictionPanel panel = Game.Panel<ContradictionPanel>(PanelGroupType.HUD, "contradiction");
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);

		Present("Rosary");
		Game.Run(0.5f);
		// The reply activates no other schedule, so the panel shows the conflict text instead of
		// the contradiction text.
		Assert.True(panel.transform.Find("conflictText").gameObject.activeSelf);
		Assert.False(panel.transform.Find("contradictionText").gameObject.activeSelf);
		Game.Run(4f);
		Assert.Contains("I did pray!", Lines());
		ScheduleActionGroupData pray = miriam.scheduleController.activeTimelineData.items[1];
		Assert.True(pray.conflicting);
		// The rosary is also the physical truth of her specific prayer: the statement is verified.
		Assert.True(pray.IsVerified);

		// Presenting the same evidence against the statement already in conflict gets the failure
		// reply.
		Present("Rosary");
		Game.Run(0.5f);
		Assert.Contains("That proves nothing.", Lines());
	}

	// Miriam the suspect: the knife contradicts her sleep and reveals her night, when she sneaked out (specific, the
	// knife its physical truth, envy its motive). Her true timeline is the one she confesses.
	static RecordableActor Suspect()
	{
		// Three schedules: the alibi, the night revealed by the knife, and the final truth at
		// index 2, which finalTestimonyData names. The accusation's parts are mapped to nodes
		// through the actor's ID lists, which are set by name.
		ScheduleData alibi = Alibi();
		alibi.items[2].contradictingKnowledgeIDs.Add("Knife");
		alibi.items[2].contradictingDialogueIDs.Add("Miriam_Knife");
		ScheduleActionGroupData sneak = Group("Sneak", 11, 20, "I sneaked out.", "");
		// Sneak is the only specific group; the test later expects Pray to be refused as the
		// opportunity and Sneak accepted.
		sneak.truthOfSpecificity = true;
		sneak.truthOfPhysicialityEvidenceID = "Knife";
		sneak.truthOfMotiviationEvidenceID = "Envy";
		ScheduleData truth = Schedule("Miriam", "Truth", Group("Start", 0, 0, "I was at home.", ""), Group("Kill", 1, 30, "I killed him.", ""));
		truth.isFinalTimeline = true;
		DialogueNode knife = Node("Miriam_Knife", "Alright, I went out.");
		knife.testimonyToActivate.Add(new TestimonyDataElement { actorID = "Miriam", scheduleIndex = 1 });
		RecordableActor miriam = Witness("Miriam", new List<ScheduleData> { alibi, Schedule("Miriam", "Night", sneak, Group("Return", 21, 30, "I came back.", "")), truth },
			Node("Miriam_Intro", "Hello."), knife, Node("Miriam_Contradict_Fail", "That proves nothing."),
			Node("Miriam_Opportunity", "I was out."), Node("Miriam_Means", "The knife is mine."), Node("Miriam_Motive", "I envied him."),
			Node("Miriam_Accuse_Opportunity_Fail", "I prayed, I said."), Node("Miriam_Accuse_Opportunity_Success", "So I had the chance."),
			Node("Miriam_Accuse_Means_Success", "So I had the means."), Node("Miriam_Accuse_Motive_Success", "So I had a reason."),
			Confession());
		ActorScheduleController schedule = miriam.GetComponent<ActorScheduleController>();
		schedule.finalTestimonyData = new TestimonyData();
		schedule.finalTestimonyData.elements.Add(new TestimonyDataElement { actorID = "Miriam", scheduleIndex = 2 });
		Scenes.Set(miriam, "accusationOpportunityDialogueIDs", new List<string> { "Miriam_Opportunity" });
		Scenes.Set(miriam, "accusationMeansDialogueIDs", new List<string> { "Miriam_Means" });
		Scenes.Set(miriam, "accusationMotiveDialogueIDs", new List<string> { "Miriam_Motive" });
		Scenes.Set(miriam, "accusationSuspectDialogueIDs", new List<string> { "Miriam_Confession" });
		return miriam;
	}

	// Her confession names the daemons that drove her.
	static DialogueNode Confession()
	{
		DialogueNode confession = Node("Miriam_Confession", "I did it.");
		// Both daemon knowledges, element 0 of each, are added when the confession plays.
		confession.knowledgeDataToAdd.Add(new KnowledgePair { knowledgeID = "Leviathan", elementID = "0" });
		confession.knowledgeDataToAdd.Add(new KnowledgePair { knowledgeID = "Mammon", elementID = "0" });
		return confession;
	}

	static void PresentStatement(string id)
	{
		// Clicks the timeline statement whose data has the given ID; statements with no data are
		// skipped.
		PointerDevice.Click(System.Array.Find(Object.FindObjectsOfType<UI_ScheduleActionGroup>(), g => g.data != null && g.data.id == id).gameObject);
		Game.Run(0.5f);
	}

	[Fact]
	public void TheAccusationByOpportunityMeansAndMotiveLeadsToTheConfession()
	{
		RecordableActor miriam = null;
		Play(() => miriam = Suspect());
		GameManager gm = Game.gm;
		InterrogationController ic = gm.interrogationController;
		UI_AccusationPanel accusation = Game.Panel<UI_AccusationPanel>(PanelGroupType.HUD, "accusation");
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		Assert.False(accusation.IsVisible());

		// Once nothing is left to contradict, the accusation opens.
		Present("Knife");
		// After the knife's contradiction, the alibi has nothing left to contradict and the
		// accusation panel opens. Its Accuse button stays disabled until opportunity, means and
		// motive are filled.
		Game.Run(4.5f);
		Assert.True(accusation.IsVisible());
		Assert.False(GameObject.Find("Accuse").GetComponent<UnityEngine.UI.Button>().interactable);

		// A vague statement is no opportunity: she refuses it.
		PointerDevice.Click(GameObject.Find("opportunity_0"));
		Assert.Equal(InterrogationMode.Accusation, ic.Mode);
		PresentStatement("Pray");
		Assert.Contains("I prayed, I said.", Lines());
		// The refused statement leaves the opportunity slot empty.
		Assert.Equal("", ic.PlayerSolution.opportunity.ids[0]);

		PointerDevice.Click(GameObject.Find("opportunity_0"));
		PresentStatement("Sneak");
		// Sneak is accepted: the opportunity line plays, then its success line.
		Assert.Contains("I was out.", Lines());
		Assert.Contains("So I had the chance.", Lines());
		PointerDevice.Click(GameObject.Find("means_0"));
		Present("Knife");
		Game.Run(0.5f);
		Assert.Contains("So I had the means.", Lines());
		// The pointer on a filled part shows what fills it.
		PointerDevice.Enter(GameObject.Find("means_0"));
		Game.Run(0.5f);
		UI_TooltipPanel tooltip = Game.Panel<UI_TooltipPanel>(PanelGroupType.System, "accusationTooltip");
		Assert.True(tooltip.IsVisible());
		Assert.Equal("Knife", tooltip.transform.Find("mainText").GetComponent<TMPro.TextMeshProUGUI>().text);
		PointerDevice.Click(GameObject.Find("motive_0"));
		Present("Envy");
		Game.Run(0.5f);
		Assert.Contains("So I had a reason.", Lines());

		// With all three parts filled, Accuse plays the confession, and the active timeline
		// becomes the truth schedule, Start then Kill.
		PointerDevice.Click(GameObject.Find("Accuse"));
		Game.Run(0.5f);
		Assert.Contains("I did it.", Lines());
		Assert.Equal(AccusationMode.Finished, ic.AccusationMode);
		Assert.True(ic.TestimonyActive);
		Assert.Equal(new[] { "Start", "Kill" }, miriam.scheduleController.activeTimelineData.items.ConvertAll(g => g.id));
	}

	// Her sanctum holds the letter, behind the study's room and one ring.
	static EvidenceController SanctumEvidence(RecordableActor actor)
	{
		GameObject go = new GameObject("Letter");
		// Unity defers Awake and OnEnable on an inactive object, so the controller starts only
		// after its knowledge, room and ring count are set.
		go.SetActive(false);
		EvidenceController letter = go.AddComponent<EvidenceController>();
		letter.knowledgeDataContainers.Add(Knowledge("Letter", KnowledgeType.Physical));
		letter.sanctumRoomID = "Study";
		letter.sanctumRings = 1;
		go.SetActive(true);
		actor.sanctumEvidence = new[] { letter };
		return letter;
	}

	[Fact]
	public void UnlockedEvidenceShattersItsRingInTheSanctumAndGrantsItsKnowledge()
	{
		EvidenceController letter = null;
		DialogueNode rosary = Node("Rosary", "My rosary... I keep my letters with my prayers.");
		// The rosary's reply unlocks the study, the room the letter's sanctum entry names.
		rosary.sanctumRoomsToUnlock.Add("Study");
		RoomController study = null;
		Play(() =>
		{
			letter = SanctumEvidence(Witness("Miriam", new List<ScheduleData> { Alibi() }, Node("Miriam_Intro", "Hello."), rosary));
			// The level's sanctum, with the study behind its locked door.
			LevelController lc = Object.FindObjectOfType<LevelController>();
			lc.sanctum = new GameObject("Sanctum").AddComponent<SanctumLevelController>();
			study = new GameObject("Study").AddComponent<RoomController>();
			Scenes.Set(study, "entranceUnlockID", "Study");
			Scenes.Set(lc.sanctum, "rooms", new List<RoomController> { study });
		});
		GameManager gm = Game.gm;
		InterrogationController ic = gm.interrogationController;
		UI_SanctumPanel sanctum = Game.um.sanctumPanel;
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);

		// Presenting the rosary plays the node with the same ID, which opens the sanctum and ends
		// the testimony. The letter's sanctumRings is 1, and ring 1 is the ring that starts to
		// scatter.
		Present("Rosary");
		Game.Run(0.5f);
		Assert.Contains("My rosary", Lines());
		Assert.True(sanctum.IsVisible());
		Assert.False(ic.TestimonyActive);
		Assert.True(sanctum.rings[1].scatter.gameObject.activeSelf);
		Assert.True(study.RoomUnlocked);
		// Once the leave button shows, ring 1 has shattered and hidden its image, ring 0 is
		// untouched, and the letter's knowledge is discovered.
		Game.Until(() => sanctum.leaveButton.activeSelf);
		Assert.True(letter.sanctumRingShattered);
		Assert.False(sanctum.rings[1].image.enabled);
		Assert.True(sanctum.rings[0].image.enabled);
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Letter"));

		// Leaving returns to the testimony with the timeline paused.
		PointerDevice.Click(sanctum.leaveButton);
		Game.Until(() => !sanctum.IsVisible());
		Assert.True(ic.TestimonyActive);
		Assert.True(gm.timelineController.IsPaused);
	}

	// The case's daemon, Leviathan, with the exorcism's lines; the case's events, with its outro.
	static void Daemon(LevelController lc)
	{
		// The daemon's ID matches one of the two daemon knowledges the confession adds; the other
		// daemon is the wrong choice.
		lc.daemonActor = new GameObject("Daemon").AddComponent<DaemonActor>();
		lc.daemonActor.id = "Leviathan";
		lc.daemonActor.dialogues = Level.Dialogues(Node("Daemon_Exorcism_Intro", "Name the daemon."), Node("Daemon_Exorcism_Attempt", "Begone!"),
			Node("Daemon_Exorcism_Failure", "It laughs at you."), Node("Daemon_Exorcism_WrongType", "That is no daemon."),
			Node("Daemon_Exorcism_Success", "It is cast out."), Node("Daemon_Exorcism_Outro", "It is over."));
		// An actor holding the case outro node, which plays after the exorcism succeeds.
		new GameObject("Event").AddComponent<NonPlayerActor>().dialogueContainer = Level.Dialogues(Node("Event_CaseOutro", "Case closed."));
	}

	[Fact]
	public void TheConfessionEndsInTheExorcismWhereOnlyTheRightDaemonEndsTheCase()
	{
		Play(() =>
		{
			Suspect();
			Daemon(Object.FindObjectOfType<LevelController>());
		});
		GameManager gm = Game.gm;
		gm.settingsController.SetTestimonyAutoPause(false);
		UI_DaemonologiePanel daemons = Game.Panel<UI_DaemonologiePanel>(PanelGroupType.HUD, "daemonologie");
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);

		// The accusation (here the developers' key) leads to the confession, played to its end, then to the exorcism.
		Game.Press(KeyCode.T);
		// Up to 60 seconds are allowed because the confession plays through before the exorcism
		// starts.
		Game.Until(() => gm.exorcismController.exorcismActive, 60f);
		Game.Until(() => daemons.IsVisible());
		Assert.Contains("Name the daemon.", Lines());

		// Mammon is the wrong daemon: the list opens again.
		PointerDevice.Click(GameObject.Find("DaemonTrack1"));
		PointerDevice.Click(GameObject.Find("ChooseDaemon"));
		Game.Run(0.5f);
		Assert.Contains("It laughs at you.", Lines());
		Game.Until(() => daemons.IsVisible());

		// DaemonTrack0 is the right daemon. Choosing it casts the daemon out, plays the outro,
		// loads the next case and marks it unlocked in the saved data.
		PointerDevice.Click(GameObject.Find("DaemonTrack0"));
		PointerDevice.Click(GameObject.Find("ChooseDaemon"));
		Game.Until(() => Lines().Contains("It is cast out."));
		Game.Until(() => Lines().Contains("Case closed."), 30f);
		Game.Until(() => GameManager.CurrentLevelName == "Cathedral Case");
		Assert.True(gm.data.GetLevel("Cathedral Case").unlocked);
	}

	[Fact]
	public void TheSavedProgressAppliesTheContradictionsAgainAndKeepsTheAccusation()
	{
		Play(() => Suspect());
		GameManager gm = Game.gm;
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		Present("Knife");
		Game.Run(4.5f);
		PointerDevice.Click(GameObject.Find("opportunity_0"));
		PresentStatement("Sneak");
		// Leaving the testimony leaves the accusation too.
		Game.Click("ExitTestimony");
		Game.Run(0.5f);
		Assert.False(Game.Panel<UI_AccusationPanel>(PanelGroupType.HUD, "accusation").IsVisible());

		// The game is started again and the level continued from its autosave.
		EngineLoop.Reset();
		// EngineLoop.Reset has cleared the running engine. Game.Start with false keeps the save,
		// and Play is told not to start a new game, so the level continues from its autosave.
		gm = Game.Start(BuildMode.DEV, false);
		Play(() => Suspect(), false);
		InterrogationController ic = gm.interrogationController;
		RecordableActor miriam = gm.levelController.GetAIActor("Miriam");
		// The knife's contradiction is applied exactly once again, so the night's groups are back
		// in the timeline and the testimony counts as seen.
		Assert.Equal(new[] { "Miriam_Knife" }, ic.ContradictionsTriggered);
		Assert.Equal(new[] { "Start", "Pray", "Sneak", "Return" }, miriam.scheduleController.activeTimelineData.items.ConvertAll(g => g.id));
		Assert.True(miriam.GetTestimonyData().hasBeenSeen);
		gm.dialogueController.StartDialogue("Miriam");
		Game.Run(0.5f);
		// The opportunity chosen before leaving is kept, and the means, never filled, is still
		// empty.
		Assert.Equal("Sneak", ic.PlayerSolution.opportunity.ids[0]);
		Assert.Equal("", ic.PlayerSolution.means.ids[0]);
	}
}
