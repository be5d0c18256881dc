using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DialogueTests
{
	const string Case = "Gluttony Case";

	static DialogueLine Line(string text, EventTransitionType transition = EventTransitionType.WaitForInput, float delay = 1f)
	{
		return new DialogueLine(text) { transitionType = transition, delayDuration = delay, speaker = DialogueSpeaker.Right, speakerModel = "Abel", listenerModel = "Player", audioEventID = "", voiceOverID = "" };
	}

	static DialogueNode Node(string id, params DialogueLine[] lines)
	{
		DialogueNode node = new DialogueNode(id);
		node.lines.AddRange(lines);
		return node;
	}

	/// <summary>A character with its dialogue asset of the given nodes, as a level scene holds it.</summary>
	static NonPlayerActor Actor(string name, params DialogueNode[] nodes)
	{
		ActorDialogueContainer dialogue = ScriptableObject.CreateInstance<ActorDialogueContainer>();
		List<StaticDialogueNode> assets = new List<StaticDialogueNode>();
		foreach (DialogueNode n in nodes)
		{
			StaticDialogueNode asset = ScriptableObject.CreateInstance<StaticDialogueNode>();
			asset.data = n;
			assets.Add(asset);
		}
		Scenes.Set(dialogue, "nodes", assets);
		NonPlayerActor actor = new GameObject(name).AddComponent<NonPlayerActor>();
		actor.dialogueContainer = dialogue;
		Scenes.Blank(actor);
		return actor;
	}

	/// <summary>The level, with the knife known to it, and the characters that build adds.</summary>
	static GameManager Play(System.Action build)
	{
		GameManager gm = Game.Start();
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
			Actor("Abel", intro, Node("Abel_Other", Line("Not this.")));
		});

		// The player's Talk action
		gm.dialogueController.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.True(Panel().IsVisible());
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Knife"));
		Assert.Equal("Hello there, inspector.", Text());
		Assert.InRange(Current().maxVisibleCharacters, 10, 22);

		// The first press ends the typing, the next one moves on; an immediate line gives way at once
		Game.Press(KeyCode.Return);
		Assert.Equal(23, Current().maxVisibleCharacters);
		Assert.Equal("Hello there, inspector.", Text());
		Game.Press(KeyCode.Return);
		Game.Run(0.1f);
		Assert.Equal("I heard a cry.", Text());
		Game.Run(1.5f);
		Assert.Equal("I heard a cry.", Text());
		Game.Run(0.5f);
		Assert.Equal("Goodbye.", Text());

		// The last line waits for the player, then the conversation closes and the game is saved
		Game.Run(1f);
		Assert.True(Panel().IsVisible());
		Game.Press(KeyCode.Return);
		Game.Run(0.5f);
		Assert.False(Panel().IsVisible());
		Assert.True(gm.inputController.allowWorldSpaceInteraction);
		Assert.True(Game.Panel<BasePanel>(PanelGroupType.System, "autoSaving").IsVisible());
		Assert.NotNull(new SaveLoadManager().Load("AutoSaveGame").GetLevel(Case).playerPosition);
	}
}
