using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KnowledgeTests
{
	const string Case = "Gluttony Case";

	static KnowledgeDataContainer Knowledge(string id, KnowledgeType type, params KnowledgeLink[] links)
	{
		KnowledgeDataContainer c = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
		c.data = new KnowledgeData { id = id, name = id + " name", longName = id + " long name", type = type };
		c.data.elements.Add(new KnowledgeElement { id = "Witness", description = id + " description" });
		c.data.links.AddRange(links);
		return c;
	}

	/// <summary>
	/// A level with a knife, the victim (the knife's link leads to it), a rope and a daemon, and a witness whose
	/// intro gives the knife, the victim, the link and the daemon.
	/// </summary>
	static void Build()
	{
		LevelController lc = Level.Build();
		Scenes.Set(lc, "knowledgeDataContainers", new List<KnowledgeDataContainer>
		{
			Knowledge("Knife", KnowledgeType.Physical, new KnowledgeLink { linkID = "KnifeVictim", linkTargetID = "Victim", linkPropertyID = "Weapon", linkDisplayName = "Weapon" }),
			Knowledge("Victim", KnowledgeType.Character),
			Knowledge("Rope", KnowledgeType.Psychological),
			Knowledge("Glutton", KnowledgeType.Daemon)
		});

		DialogueNode intro = new DialogueNode("Witness_Intro");
		intro.lines.Add(new DialogueLine("I saw it.") { transitionType = EventTransitionType.Immediate });
		foreach (string id in new[] { "Knife", "Victim", "Glutton" })
			intro.knowledgeDataToAdd.Add(new KnowledgePair { knowledgeID = id });
		intro.knowledgeLinkIDsToAdd.Add("KnifeVictim");
		StaticDialogueNode node = ScriptableObject.CreateInstance<StaticDialogueNode>();
		node.data = intro;
		ActorDialogueContainer dialogue = ScriptableObject.CreateInstance<ActorDialogueContainer>();
		Scenes.Set(dialogue, "nodes", new List<StaticDialogueNode> { node });

		NonPlayerActor witness = new GameObject("Witness").AddComponent<NonPlayerActor>();
		witness.dialogueContainer = dialogue;
		Scenes.Blank(witness);
	}

	/// <summary>The game started and the level played, its link property known as the first scene would hold it.</summary>
	static GameManager Play(bool newGame = true)
	{
		GameManager gm = Game.Start(reset: newGame);
		Scenes.Set(gm.knowledgeController, "knowledgeProperties", new List<KnowledgePropertyData> { new KnowledgePropertyData { id = "Weapon" } });
		Game.Play(Case, Build, newGame: newGame);
		return gm;
	}

	static UI_KnowledgeNode Node(string id)
	{
		return new List<UI_KnowledgeNode>(Game.Panel<UI_KnowledgePanel>(PanelGroupType.HUD, "knowledge").GetComponentsInChildren<UI_KnowledgeNode>(true))
			.Find(n => n.name == id);
	}

	static string Text(Component c)
	{
		return c.GetComponentInChildren<TextMeshProUGUI>(true).text;
	}

	static List<string> Banners()
	{
		return new List<UI_NotificationBanner>(Game.Panel<UI_NotificationBannerPanel>(PanelGroupType.HUD, "notificationBanner")
			.GetComponentsInChildren<UI_NotificationBanner>()).ConvertAll(b => Text(b));
	}

	[Fact]
	public void KnowledgeFromADialogueNodeIsAddedOnceShownAnnouncedAndSavedWithTheLevel()
	{
		GameManager gm = Play();
		gm.dialogueController.StartDialogue("Witness");
		Game.Run(1f);

		UI_KnowledgeNode knife = Node("Knife");
		Assert.True(knife.IsUpdated);
		Assert.False(knife.HiddenBadge());
		Assert.Same(Node("Victim"), knife.GetAllLinks()[0].pointB);
		Assert.Null(Node("Glutton"));
		Assert.Equal(new[] { "<color=#FFFFFF>Knife name</color>", "<color=#FFFFFF>Victim name</color>", "<color=#FFFFFF>Glutton name</color>" }, Banners());
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Glutton"));

		// Asked again: nothing is added or announced
		gm.dialogueController.StartDialogue("Witness");
		Game.Run(1f);
		Assert.Equal(3, Banners().Count);
		Assert.Single(Game.Panel<UI_KnowledgePanel>(PanelGroupType.HUD, "knowledge").GetComponentsInChildren<UI_KnowledgeNode>(true), n => n.name == "Knife");

		// The dialogue's end saved the level; the game restarted continues it
		EngineLoop.Reset();
		gm = Play(newGame: false);
		knife = Node("Knife");
		Assert.True(knife.IsUpdated);
		Assert.Same(Node("Victim"), knife.GetAllLinks()[0].pointB);
		Assert.False(gm.knowledgeController.IsKnowledgeDiscovered("Rope"));
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Glutton"));
		gm.dialogueController.StartDialogue("Witness");
		Game.Run(1f);
		Assert.Empty(Banners());
	}
}
