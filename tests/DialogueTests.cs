/*
 * Tests that run a conversation from the player's Talk action to its end. Each test builds a level
 * in which the knife is known and adds actors whose dialogue nodes come from the Line and Node
 * helpers. It then starts dialogue through the dialogue controller, steps frames, presses keys or
 * sends pointer events, and checks the newest dialogue slot's text, the discovered knowledge,
 * portraits, models and the auto-save. Play must come first, since Panel and Current read the UI
 * manager that Game.Start finds.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DialogueTests
{
	/// <summary>
	/// The level name is passed to Game.Play and also used to read the level back from the
	/// auto-save, so both must be the same.
	/// </summary>
	const string Case = "Gluttony Case";

	/// <summary>
	/// The defaults are a line that waits for input, a 1-second delay, Abel speaking on the right
	/// to the player, and empty audio and voice-over IDs; tests change the speaker fields
	/// afterwards.
	/// </summary>
	static DialogueLine Line(string text, EventTransitionType transition = EventTransitionType.WaitForInput, float delay = 1f)
	{
		return new DialogueLine(text) { transitionType = transition, delayDuration = delay, speaker = DialogueSpeaker.Right, speakerModel = "Abel", listenerModel = "Player", audioEventID = "", voiceOverID = "" };
	}

	static DialogueNode Node(string id, params DialogueLine[] lines)
	{
		DialogueNode node = new DialogueNode(id);
		// The lines keep the order given, which is the order the tests expect them to play in.
		node.lines.AddRange(lines);
		return node;
	}

	/// <summary>A character with its dialogue asset of the given nodes, as a level scene holds it.</summary>
	static NonPlayerActor Actor(string name, params DialogueNode[] nodes)
	{
		NonPlayerActor actor = new GameObject(name).AddComponent<NonPlayerActor>();
		actor.dialogueContainer = Level.Dialogues(nodes);
		Scenes.Blank(actor);
		return actor;
	}

	/// <summary>The level, with the knife known to it, and the characters that build adds.</summary>
	static GameManager Play(System.Action build)
	{
		GameManager gm = Game.Start();
		// The knife entry goes on the built LevelController before build runs, so a node can add
		// "Knife" and the caller's actors join a level that already exists.
		Game.Play(Case, () =>
		{
			KnowledgeDataContainer knife = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
			knife.data = new KnowledgeData { id = "Knife", name = "Knife", type = KnowledgeType.Physical };
			Scenes.Set(Level.Build(), "knowledgeDataContainers", new List<KnowledgeDataContainer> { knife });
			build();
		});
		return gm;
	}

	static UI_DialoguePanel Panel()
	{
		return Game.Panel<UI_DialoguePanel>(PanelGroupType.HUD, "dialogue");
	}

	/// <summary>The label of the newest line, which the dialogue box moves to its bottom.</summary>
	static TextMeshProUGUI Current()
	{
		UI_DialogueSlot[] slots = Panel().GetComponentsInChildren<UI_DialogueSlot>();
		// The newest slot is taken as the last one found, which throws if no slot exists yet, so
		// call it only once a line has shown.
		return slots[slots.Length - 1].GetComponentInChildren<TextMeshProUGUI>();
	}

	static string Text()
	{
		return Current().text;
	}

	[Fact]
	public void TalkingPlaysTheIntroLinesWithTheirTransitionsThenClosesAndSaves()
	{
		GameManager gm = Play(() =>
		{
			DialogueNode intro = Node("Abel_Intro", Line("Hello there, inspector."), Line("It was dark.", EventTransitionType.Immediate),
				Line("I heard a cry.", EventTransitionType.AfterDelay, 2f), Line("Goodbye."));
			intro.knowledgeDataToAdd.Add(new KnowledgePair { knowledgeID = "Knife" });
			// The second node only sits in the asset; the assertions below show that the intro
			// alone plays and then the panel closes.
			Actor("Abel", intro, Node("Abel_Other", Line("Not this.")));
		});

		// The player's Talk action
		gm.dialogueController.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.True(Panel().IsVisible());
		// The knife is already discovered half a second in, before any line has finished, because
		// the intro node adds it.
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Knife"));
		Assert.Equal("Hello there, inspector.", Text());
		// After 0.5 s only part of the 23 characters of "Hello there, inspector." are typed, so
		// the test accepts any count from 10 to 22.
		Assert.InRange(Current().maxVisibleCharacters, 10, 22);

		// The first press ends the typing, the next one moves on; an immediate line gives way at once
		Game.Press(KeyCode.Return);
		Assert.Equal(23, Current().maxVisibleCharacters);
		Assert.Equal("Hello there, inspector.", Text());
		Game.Press(KeyCode.Return);
		// After the second press, "It was dark." is Immediate and gives way at once, so 0.1 s
		// later the third line shows.
		Game.Run(0.1f);
		Assert.Equal("I heard a cry.", Text());
		// The AfterDelay line lasts 2 s: 1.6 s after the press it still shows, and by 2.1 s
		// "Goodbye." has replaced it.
		Game.Run(1.5f);
		Assert.Equal("I heard a cry.", Text());
		Game.Run(0.5f);
		Assert.Equal("Goodbye.", Text());

		// The last line waits for a click on it, then the conversation closes and the game is saved
		Game.Run(1f);
		Assert.True(Panel().IsVisible());
		// The click goes to the "Background" sibling under the slot's parent, not to the label.
		PointerDevice.Click(Current().transform.parent.Find("Background").gameObject);
		Game.Run(0.5f);
		Assert.False(Panel().IsVisible());
		Assert.True(gm.inputController.allowWorldSpaceInteraction);
		Assert.True(Game.Panel<BasePanel>(PanelGroupType.System, "autoSaving").IsVisible());
		// Game.Reset points the save folder at a fresh temporary directory, so any auto-save found
		// here was written by this test.
		Assert.NotNull(new SaveLoadManager().Load("AutoSaveGame").GetLevel(Case).playerPosition);
	}

	[Fact]
	public void AConditionalAlternateTakesOverWhenItsConditionHoldsAndItsNodeExists()
	{
		GameManager gm = Play(() =>
		{
			DialogueNode intro = Node("Abel_Intro", Line("Hello."));
			// Three alternates, in this order: one met by the "Lie" contradiction, then two met by
			// the knife, whose first names a node the actor lacks.
			intro.conditionalAlternateDialogues.Add(new DialogueCondition { type = DialogueConditionType.ContradictionTriggered, conditionID = "Lie", dialogueID = "Abel_Caught" });
			intro.conditionalAlternateDialogues.Add(new DialogueCondition { type = DialogueConditionType.KnowledgeFound, conditionID = "Knife", dialogueID = "Abel_Missing" });
			intro.conditionalAlternateDialogues.Add(new DialogueCondition { type = DialogueConditionType.KnowledgeFound, conditionID = "Knife", dialogueID = "Abel_Knife" });
			Actor("Abel", intro, Node("Abel_Knife", Line("About that knife...")), Node("Abel_Caught", Line("You caught me.")));
		});
		DialogueController dc = gm.dialogueController;
		dc.StartDialogue("Abel");
		Game.Run(0.5f);
		// At first no condition holds, so the intro plays.
		Assert.Equal("Hello.", Text());

		// A met condition whose node is missing gives way to the next one
		gm.knowledgeController.AddKnowledgeList(new List<string> { "Knife" }, null);
		dc.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.Equal("About that knife...", Text());

		// The earlier alternate wins
		gm.interrogationController.ContradictionsTriggered.Add("Lie");
		dc.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.Equal("You caught me.", Text());
	}

	[Fact]
	public void ALinkInALineShowsItsTopicAndQueuesItsNode()
	{
		GameManager gm = Play(() =>
		{
			DialogueNode knife = Node("Abel_Knife", Line("It was mine."));
			knife.knowledgeDataToAdd.Add(new KnowledgePair { knowledgeID = "Knife" });
			// The link's ID is the name of the node the click queues, and its inner text is the
			// topic shown.
			Actor("Abel", Node("Abel_Intro", Line("Ask me about <link=\"Abel_Knife\">the knife</link>.")), knife);
		});
		gm.dialogueController.StartDialogue("Abel");
		// The 1.5 s let the line finish typing, so the link's characters are laid out for the
		// lookup below.
		Game.Run(1.5f);

		// The pointer on the link shows its text as a tooltip; a click shows the topic and asks it
		TextMeshProUGUI label = Current();
		// The pointer is set to the middle of the link's first character: its bottom-left and
		// top-right corners are averaged in the label's local space, then moved into world space.
		TMP_CharacterInfo c = label.textInfo.characterInfo[label.textInfo.linkInfo[0].linkTextfirstCharacterIndex];
		InputDevice.SetMousePosition(label.rectTransform.TransformPoint((c.bottomLeft + c.topRight) / 2));
		PointerDevice.Enter(label.gameObject);
		Game.Run(0.5f);
		UI_TooltipPanel tooltip = Game.Panel<UI_TooltipPanel>(PanelGroupType.System, "tooltip");
		Assert.True(tooltip.IsVisible());
		PointerDevice.Click(label.gameObject);
		Game.Run(0.5f);
		Assert.False(tooltip.IsVisible());
		UI_DialogueTopicPanel topic = Panel().GetComponentInChildren<UI_DialogueTopicPanel>();
		Assert.True(topic.IsVisible());
		Assert.Equal("the knife", topic.GetComponentInChildren<TextMeshProUGUI>().text);
		// The knife is discovered at the click, before the topic's own line has played.
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Knife"));

		// The topic's lines follow the line on screen; the topic hides by itself
		Game.Press(KeyCode.Return);
		Game.Run(0.5f);
		Assert.Equal("It was mine.", Text());
		Game.Run(5f);
		Assert.False(topic.IsVisible());
	}

	[Fact]
	public void SpeakersShowTheirPortraitsModelsAndNamesFallingBackFromTheExpressionToTheNeutralThenTheDefault()
	{
		// Four separate sprites, so Assert.Same can tell which one each portrait shows.
		Sprite calm = new Sprite(), angry = new Sprite(), abelDefault = new Sprite(), playerDefault = new Sprite();
		DialogueModelController models = null;
		GameManager gm = Play(() =>
		{
			// The level's 3-D dialogue models, one for each speaker, and their cameras
			models = new GameObject("DialogueModels").AddComponent<DialogueModelController>();
			// The models are added in the order Abel, then Player, so the test reads them as child
			// 0 and child 1.
			foreach (string model in new[] { "Abel", "Player" }) new GameObject(model).AddComponent<Animator>().transform.SetParent(models.transform);
			models.pivotRight = new GameObject("PivotRight").transform;
			// The right pivot is set away from the origin, so matching a model's position to it
			// shows that the model was moved there.
			models.pivotRight.position = new Vector3(1, 0, 0);
			models.pivotLeft = new GameObject("PivotLeft").transform;
			(models.camRight = new GameObject("CamRight").AddComponent<Camera>()).enabled = false;
			(models.camLeft = new GameObject("CamLeft").AddComponent<Camera>()).enabled = false;
			DialogueLine player = Line("Sad?");
			player.speaker = DialogueSpeaker.Left;
			player.speakerModel = "Player";
			player.listenerModel = "Abel";
			player.lExpression = "Sad";
			// Then they change sides, and the player speaks to no one
			DialogueLine swapped = Line("You again? I told you, I saw nothing at all.");
			swapped.speaker = DialogueSpeaker.Left;
			swapped.speakerModel = "Abel";
			swapped.listenerModel = "Player";
			DialogueLine alone = Line("Fine.");
			alone.speakerModel = "Player";
			alone.listenerModel = "";
			DialogueNode intro = Node("Abel_Intro", Line("Go away, I have nothing to say to you!"), player, swapped, alone);
			intro.lines[0].sExpression = "Angry";
			intro.newNeutralPortraitID = "Smiling";
			NonPlayerActor abel = Actor("Abel", intro);
			abel.portraits = new PortraitPool { portraits = { new PortraitEntry { id = "Calm", sprite = calm }, new PortraitEntry { id = "Angry", sprite = angry } } };
			abel.neutralPortraitID = "Calm";
			abel.defaultPortrait = abelDefault;
			KnowledgeDataContainer name = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
			name.data = new KnowledgeData { id = "Abel", name = "Abel Baker" };
			// The name shown on the right comes from this entry's name, "Abel Baker", not from the
			// GameObject's name.
			Scenes.Set(abel, "actorKnowledgeDataContainer", name);
			GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerActor>().defaultPortrait = playerDefault;
		});
		UI_PortraitPanel portraits = Game.Panel<UI_PortraitPanel>(PanelGroupType.HUD, "portrait");
		gm.dialogueController.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.True(portraits.IsVisible());
		Image left = GameObject.Find("leftPortrait").GetComponent<Image>(), right = GameObject.Find("rightPortrait").GetComponent<Image>();
		Assert.Same(angry, right.sprite);
		Assert.Equal("Abel Baker", GameObject.Find("rightName").GetComponent<TextMeshProUGUI>().text);
		Assert.Same(playerDefault, left.sprite);
		Animator abelModel = models.transform.GetChild(0).GetComponent<Animator>();
		Assert.True(abelModel.gameObject.activeSelf && models.transform.GetChild(1).gameObject.activeSelf);
		Assert.Equal(models.pivotRight.position, abelModel.transform.position);
		Assert.True(abelModel.GetBool("Talking"));
		Assert.True(models.camRight.enabled && models.camLeft.enabled);

		// An expression the actor lacks shows its neutral portrait
		Game.Press(KeyCode.Return);
		// One press finishes the first line's typing and the next moves on to "Sad?", where Abel
		// on the right has no expression set and shows his neutral "Calm".
		Game.Press(KeyCode.Return);
		Game.Run(0.5f);
		Assert.Same(calm, right.sprite);

		// The speakers change sides: both models show; the next line's speaker alone talks
		Game.Press(KeyCode.Return);
		GameObject playerModel = models.transform.GetChild(1).gameObject;
		Assert.True(abelModel.gameObject.activeSelf && playerModel.activeSelf);
		Assert.Equal(models.pivotRight.position, playerModel.transform.position);
		Assert.True(abelModel.GetBool("Talking"));
		// The swapped line is long enough to still be typing, so two presses are needed: one to
		// finish it and one to reach "Fine.", spoken by the player with no listener.
		Game.Press(KeyCode.Return);
		Game.Press(KeyCode.Return);
		Assert.False(abelModel.GetBool("Talking"));
		Assert.True(playerModel.GetComponent<Animator>().GetBool("Talking"));
		Game.Run(0.5f);

		// The node's new neutral portrait, which the actor lacks, is taken at the end: the default shows
		Game.Press(KeyCode.Return);
		Game.Run(0.5f);
		Assert.False(portraits.IsVisible());
		gm.dialogueController.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.Same(angry, right.sprite);
		Game.Press(KeyCode.Return);
		Game.Press(KeyCode.Return);
		Game.Run(0.5f);
		Assert.Same(abelDefault, right.sprite);
	}
}
