/*
 * Tests how knowledge reaches the player. Build lays out a level whose witness gives three
 * knowledge entries and one link in an intro node. Play starts the game and plays that level, and
 * Ask runs the witness's dialogue to its end. The other helpers read the HUD back, finding grid
 * nodes, banner texts and tab badges by object name, so the asserts check what the panels show as
 * well as the controller's state. Tests that restart call EngineLoop.Reset and then Play(false),
 * so the saved level is continued rather than begun again.
 */
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class KnowledgeTests
{
	const string Case = "Gluttony Case";

	/// <summary>
	/// Builds a container whose texts derive from the id. For example, "Rope" gets the name "Rope
	/// name", the long name "Rope long name" and one Witness element described as "Rope
	/// description". The given links are appended after these.
	/// </summary>
	static KnowledgeDataContainer Knowledge(string id, KnowledgeType type, params KnowledgeLink[] links)
	{
		KnowledgeDataContainer c = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
		c.data = new KnowledgeData { id = id, name = id + " name", longName = id + " long name", type = type };
		c.data.elements.Add(new KnowledgeElement { id = "Witness", description = id + " description" });
		c.data.links.AddRange(links);
		return c;
	}

	/// <summary>
	/// A level with a knife (also known to the police), the victim (the knife's link leads to it), a rope and a daemon,
	/// and a witness whose intro gives the knife, the victim, the link and the daemon.
	/// </summary>
	static void Build(string daemon)
	{
		LevelController lc = Level.Build();
		// The knife's link points at Victim through the Weapon property that Play registers. Its
		// extra Police element is not given by the intro, so it stays unknown until a test adds
		// it.
		KnowledgeDataContainer knife = Knowledge("Knife", KnowledgeType.Physical,
			new KnowledgeLink { linkID = "KnifeVictim", linkTargetID = "Victim", linkPropertyID = "Weapon", linkDisplayName = "Weapon" });
		knife.data.elements.Add(new KnowledgeElement { id = "Police", description = "Seized by the police." });
		Scenes.Set(lc, "knowledgeDataContainers", new List<KnowledgeDataContainer>
		{
			knife,
			Knowledge("Victim", KnowledgeType.Character),
			Knowledge("Rope", KnowledgeType.Psychological),
			Knowledge(daemon, KnowledgeType.Daemon)
		});

		DialogueNode intro = new DialogueNode("Witness_Intro");
		intro.lines.Add(new DialogueLine("I saw it.") { transitionType = EventTransitionType.Immediate });
		// Rope is left out of the intro, so tests can give it another way or check that it stays
		// undiscovered.
		foreach (string id in new[] { "Knife", "Victim", daemon })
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

	/// <summary>
	/// The game started (its link property known, as the first scene would hold it) and the level played, new or
	/// continued.
	/// </summary>
	static GameManager Play(bool newGame = true)
	{
		// With reset false, the saved data from the previous session is kept, which lets the level
		// be continued.
		GameManager gm = Game.Start(reset: newGame);
		// The Weapon property is set before Game.Play builds the level, so it exists when the
		// intro adds the KnifeVictim link.
		Scenes.Set(gm.knowledgeController, "knowledgeProperties", new List<KnowledgePropertyData> { new KnowledgePropertyData { id = "Weapon" } });
		Game.Play(Case, () => Build("Glutton"), newGame: newGame);
		return gm;
	}

	static void Ask(GameManager gm)
	{
		gm.dialogueController.StartDialogue("Witness");
		// One second of the engine loop lets the intro's single Immediate line play and the
		// dialogue end, so its knowledge and link are in place before the caller asserts.
		Game.Run(1f);
	}

	static T HUD<T>(string id) where T : BasePanel { return Game.Panel<T>(PanelGroupType.HUD, id); }

	static UI_KnowledgeNode Node(string id)
	{
		// The search includes inactive nodes. It returns null when no node has the name, which the
		// first test relies on because the daemon gets no grid node.
		return new List<UI_KnowledgeNode>(HUD<UI_KnowledgePanel>("knowledge").GetComponentsInChildren<UI_KnowledgeNode>(true)).Find(n => n.name == id);
	}

	static string Text(Component c, string child = null)
	{
		// Inactive children are searched too. It returns the first text, or the first whose object
		// is named child, and null when nothing matches.
		foreach (TextMeshProUGUI text in c.GetComponentsInChildren<TextMeshProUGUI>(true))
			if (child == null || text.name == child) return text.text;
		return null;
	}

	static List<UI_NotificationBanner> Banners()
	{
		// Banners with an empty id are skipped, so only announced knowledge is counted, in child
		// order.
		return new List<UI_NotificationBanner>(HUD<UI_NotificationBannerPanel>("notificationBanner")
			.GetComponentsInChildren<UI_NotificationBanner>(true)).FindAll(b => !string.IsNullOrEmpty(b.id));
	}

	/// <summary>
	/// This throws if the tab has no notificationBadge child. It reads the badge's own active flag,
	/// not whether it is visible in the hierarchy.
	/// </summary>
	static bool Badge(UI_Tab tab) { return tab.transform.Find("notificationBadge").gameObject.activeSelf; }

	[Fact]
	public void KnowledgeFromADialogueNodeIsAddedOnceShownAnnouncedAndSavedWithTheLevel()
	{
		GameManager gm = Play();
		Ask(gm);

		UI_KnowledgeNode knife = Node("Knife");
		Assert.True(knife.IsUpdated);
		Assert.False(knife.HiddenBadge());
		Assert.Same(Node("Victim"), knife.GetAllLinks()[0].pointB);
		// The daemon counts as discovered and is announced, but it has no node in the grid.
		Assert.Null(Node("Glutton"));
		Assert.Equal(new[] { "<color=#FFFFFF>Knife</color>", "<color=#FFFFFF>Victim</color>", "<color=#FFFFFF>Glutton name</color>" },
			Banners().ConvertAll(b => Text(b)));
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Glutton"));

		// Asked again: nothing is added or announced
		Ask(gm);
		// Still the three banners from the first ask, so a second ask adds no duplicates.
		Assert.Equal(3, Banners().Count);
		Assert.Single(HUD<UI_KnowledgePanel>("knowledge").GetComponentsInChildren<UI_KnowledgeNode>(true), n => n.name == "Knife");

		// The dialogue's end saved the level; the game restarted continues it, and asking again still adds nothing
		EngineLoop.Reset();
		gm = Play(newGame: false);
		knife = Node("Knife");
		Assert.True(knife.IsUpdated);
		Assert.Same(Node("Victim"), knife.GetAllLinks()[0].pointB);
		// Rope was never given, so continuing the saved level does not discover it.
		Assert.False(gm.knowledgeController.IsKnowledgeDiscovered("Rope"));
		Assert.True(gm.knowledgeController.IsKnowledgeDiscovered("Glutton"));
		Ask(gm);
		// The restarted game announces nothing it already had.
		Assert.Empty(Banners());
	}

	[Fact]
	public void ANewElementOfKnownKnowledgeIsAnnouncedOnceAsAnUpdate()
	{
		GameManager gm = Play();
		Ask(gm);
		// As a dialogue link gives it
		gm.knowledgeController.AddKnowledgeElement("Knife", "Police");
		gm.knowledgeController.AddKnowledgeElement("Knife", "Police");
		// Knife, Victim and Glutton come from the intro, plus one update; the second identical
		// call adds no fifth banner.
		Assert.Equal(4, Banners().Count);
		Assert.Equal("Case Note Updated: <color=#FFFFFF>Knife</color>", Text(Banners()[3]));

		// Choosing the knife clears both its banners, and only those
		Game.Run(0.5f);
		HUD<UI_InvestigationPanel>("investigation").SetPhysicalSubTabActive();
		HUD<UI_KnowledgePanel>("knowledge").OnKnowledgeSelected("Knife");
		Game.Run(0.5f);
		// Both Knife banners, the new one and the update, are gone, and the other two keep their
		// order.
		Assert.Equal(new[] { "Victim", "Glutton" }, Banners().ConvertAll(b => b.id));
	}

	[Fact]
	public void TheNotebookShowsTheChosenTabTheSelectedNodesDescriptionAndTheDaemonsFound()
	{
		GameManager gm = Play();
		Ask(gm);
		UI_InvestigationPanel investigation = HUD<UI_InvestigationPanel>("investigation");
		UI_KnowledgePanel knowledge = HUD<UI_KnowledgePanel>("knowledge");
		PointerDevice.Click(GameObject.Find("Notebook"));
		Game.Run(0.5f);
		Assert.True(investigation.IsVisible());
		// The knife is still unseen after the ask, so the Physical tab shows its badge.
		Assert.True(Badge(knowledge.GetTabObject(KnowledgeType.Physical)));

		PointerDevice.Click(GameObject.Find("PhysicalTab"));
		Assert.Equal("Physical", investigation.ActiveTab);
		Assert.Equal(KnowledgeType.Physical, knowledge.GetActiveTab());

		PointerDevice.Click(Node("Knife").gameObject);
		Game.Run(0.5f);
		UI_KnowledgeDescriptionPanel description = HUD<UI_KnowledgeDescriptionPanel>("knowledgeDescription");
		Assert.True(description.IsVisible());
		// These texts differ from the name and Witness description that Knowledge gave the knife,
		// so the panel is not simply echoing those fields.
		Assert.Equal("KITCHEN KNIFE", Text(description, "nameText"));
		Assert.Equal("Found by the witness.", Text(description, "descText"));
		// No testimony: nothing to ask or present
		Assert.False(description.transform.Find("Ask").gameObject.activeSelf);
		Assert.False(description.transform.Find("Present").gameObject.activeSelf);
		// Seen: its badge and its tab's go
		Assert.True(Node("Knife").HiddenBadge());
		Assert.False(Badge(knowledge.GetTabObject(KnowledgeType.Physical)));
		// Victim has not been seen yet, so the Character tab keeps its badge.
		Assert.True(Badge(knowledge.GetTabObject(KnowledgeType.Character)));

		UI_DaemonologiePanel daemonologie = HUD<UI_DaemonologiePanel>("daemonologie");
		PointerDevice.Click(GameObject.Find("DaemonologieTab"));
		Game.Run(0.5f);
		Assert.True(daemonologie.IsVisible());
		Assert.Equal("The Glutton", Text(daemonologie, "dName"));
		Assert.Equal("Glutton description", Text(daemonologie, "dInfo"));

		// The notebook's button closes it again.
		PointerDevice.Click(GameObject.Find("Notebook"));
		Game.Run(0.5f);
		Assert.False(investigation.IsVisible());
		Assert.False(daemonologie.IsVisible());
		// Closing the notebook also hides the daemonology panel and leaves the knowledge panel
		// inactive.
		Assert.False(knowledge.gameObject.activeInHierarchy);
	}

	[Fact]
	public void KnowledgeAddedToOtherTabsLeavesTheShownTabsGrid()
	{
		GameManager gm = Play();
		PointerDevice.Click(GameObject.Find("Notebook"));
		Game.Run(0.5f);
		PointerDevice.Click(GameObject.Find("PsychologicalTab"));
		// The Psychological tab is showing when the intro adds the knife and the victim, whose
		// tabs are Physical and Character.
		Ask(gm);
		// The knife and the victim take the first slots of their tabs; the shown tab's, where links find their paths, stays free
		Assert.False(HUD<UI_KnowledgePanel>("knowledge").PosOccupied(new Vector2(UI_KnowledgePanel.GRID_LEFT_EDGE, UI_KnowledgePanel.GRID_TOP_EDGE)));
	}

	[Fact]
	public void TestimonyEvidenceIsAnnouncedByNameAndItsBannerOpensIt()
	{
		GameManager gm = Play();
		// As a testimony's statement gives it
		gm.knowledgeController.AddKnowledgeList(new List<string> { "Rope" }, null, false, true);
		UI_NotificationBanner banner = Banners()[0];
		Assert.Equal(NotificationBannerType.NewPsychologyBanner, banner.type);
		Assert.Equal("<color=#FFFFFF>Rope name</color>", Text(banner));

		// Half a second passes before the click, and again after it so the hide animation can run
		// to its end.
		Game.Run(0.5f);
		PointerDevice.Click(banner.gameObject);
		Game.Run(0.5f);
		// Clicked, it hides, and its hide animation's end destroys it.
		Assert.True(banner == null);
		Assert.True(HUD<UI_KnowledgeDescriptionPanel>("knowledgeDescription").IsVisible());
		Assert.Equal("ROPE LONG NAME", Text(HUD<UI_KnowledgeDescriptionPanel>("knowledgeDescription"), "nameText"));
		// Opening Rope from its banner marks it as seen.
		Assert.True(Node("Rope").HiddenBadge());
	}

	[Fact]
	public void TheNotebookFollowsTheNewLanguage()
	{
		GameManager gm = Play();
		Ask(gm);
		HUD<UI_InvestigationPanel>("investigation").SetPhysicalSubTabActive();
		PointerDevice.Click(Node("Knife").gameObject);
		HUD<UI_DaemonologiePanel>("daemonologie").Show();
		Game.Run(0.5f);

		// The language changes while the game runs; the asserts check that node, banner,
		// description and daemon texts already on screen are redrawn.
		gm.settingsController.OnValueChanged(SettingType.Language, "Français");
		try
		{
			Assert.Equal("Couteau", Text(Node("Knife")));
			Assert.Equal("<color=#FFFFFF>Victime</color>", Text(Banners().Find(b => b.id == "Victim")));
			UI_KnowledgeDescriptionPanel description = HUD<UI_KnowledgeDescriptionPanel>("knowledgeDescription");
			Assert.Equal("COUTEAU DE CUISINE", Text(description, "nameText"));
			Assert.Equal("Trouvé par le témoin.", Text(description, "descText"));
			Assert.Equal("Le Glouton", Text(HUD<UI_DaemonologiePanel>("daemonologie"), "dName"));
		}
		finally
		{
			// English is restored even when an assert fails, so later tests still read English
			// texts.
			gm.settingsController.OnValueChanged(SettingType.Language, "English");
		}
	}

	[Fact]
	public void TheDaemonologyListsOnlyTheDaemonsOfTheLevelPlayed()
	{
		GameManager gm = Play();
		Ask(gm);
		// The next case chosen; Game.Play waits for its level controller
		gm.levelController = null;
		// Build("Pride") makes Pride the level's daemon in place of Glutton.
		Game.Play("Cathedral Case", () => Build("Pride"));
		Ask(gm);
		UI_DaemonologiePanel daemonologie = HUD<UI_DaemonologiePanel>("daemonologie");
		daemonologie.Show();
		Assert.Equal("Pride long name", Text(daemonologie, "dName"));
		// Moving right still shows Pride, because Glutton from the earlier level is not listed.
		daemonologie.MoveRight();
		Assert.Equal("Pride long name", Text(daemonologie, "dName"));
		// Nor does the notebook keep the last level's link
		Assert.Single(HUD<UI_KnowledgePanel>("knowledge").transform.Find("CharacterContent/CharacterNodes").GetComponentsInChildren<UI_KnowledgeLineRenderer>(true));
	}

	[Fact]
	public void LinkPathfindingStopsAfterItsTries()
	{
		// Nodes lie 70 apart and the path steps 53 at a time, so it never lands on the end
		UI_KnowledgePanel grid = new GameObject("Grid").AddComponent<UI_KnowledgePanel>();
		UI_KnowledgeLineRenderer line = new GameObject("Link").AddComponent<UI_KnowledgeLineRenderer>();
		line.Initialize(grid, grid);
		// The path-finding runs on a background thread. If it never ends, Join times out after
		// five seconds and the test fails instead of hanging, and the stuck thread does not keep
		// the process alive.
		Thread path = new Thread(() => line.Pathfind(new Vector2(53, -53), new Vector2(123, -53))) { IsBackground = true };
		path.Start();
		Assert.True(path.Join(5000), "the path-finding never ends");
		// Once its tries run out the path still ends on the target. Starting at x = 53 with steps
		// of 53 it reaches 106 and then 159, passing 123 without landing on it.
		Assert.Equal(new Vector2(123, -53), line.keyPoints[line.keyPoints.Count - 1]);
	}
}
