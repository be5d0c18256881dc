using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
	const string Case = "Two Brothers Case";

	static Button notebook, daemonology;
	static UI_Tab tab;

	/// <summary>
	/// The base scene's tutorial modules and the HUD's controls they lock (the notebook's button, its daemonology and
	/// evidence tabs): the level start shows two lines and then allows the notebook; the investigation guidance, once
	/// the level start is done, a line of its own; the accusation's module is not done yet.
	/// </summary>
	static void Tutorials(UIManager um)
	{
		Transform hud = um.GetPanelGroup(PanelGroupType.HUD).transform;
		notebook = hud.Find("Notebook").GetComponent<Button>();
		daemonology = hud.Find("investigation/DaemonologieTab").GetComponent<Button>();
		tab = hud.Find("investigation/PhysicalTab").GetComponent<UI_Tab>();
		um.tutorialDialogueData.list = new List<TutorialDialogueData>
		{
			new TutorialDialogueData { id = TutorialModule.LevelStart, dialogues = new[] { "Welcome, inspector.", "Open your notebook." } },
			new TutorialDialogueData { id = TutorialModule.InvestigationGuidance, dialogues = new[] { "Talk to everyone." } }
		};
		TutorialBox start = Module(um, TutorialModule.LevelStart);
		Scenes.Set(start, "snapshotButtons", new[] { notebook });
		Scenes.Set(start, "targetButtons", new[] { notebook });
		Scenes.Set(Module(um, TutorialModule.InvestigationGuidance), "dependencies", new[] { start });
		Module(um, TutorialModule.Accusation_Complete);
	}

	static TutorialBox Module(UIManager um, TutorialModule id)
	{
		TutorialBox box = new GameObject(id.ToString()).AddComponent<TutorialBox>();
		box.transform.SetParent(um.tutorialObjectsParent.transform);
		box.id = id;
		return box;
	}

	static GameManager Play(bool newGame = true, System.Action<UIManager> more = null)
	{
		GameManager gm = Game.Start(reset: newGame);
		Tutorials(Game.um);
		if (more != null) more(Game.um);
		Game.Play(Case, () =>
		{
			Level.Build();
			DialogueNode intro = new DialogueNode("Abel_Intro");
			intro.lines.Add(new DialogueLine("Hello.") { transitionType = EventTransitionType.Immediate, audioEventID = "", voiceOverID = "" });
			StaticDialogueNode asset = ScriptableObject.CreateInstance<StaticDialogueNode>();
			asset.data = intro;
			ActorDialogueContainer dialogue = ScriptableObject.CreateInstance<ActorDialogueContainer>();
			Scenes.Set(dialogue, "nodes", new List<StaticDialogueNode> { asset });
			NonPlayerActor abel = new GameObject("Abel").AddComponent<NonPlayerActor>();
			abel.dialogueContainer = dialogue;
			Scenes.Blank(abel);
		}, newGame: newGame);
		return gm;
	}

	static string Slot()
	{
		UI_TutorialDialogueSlot slot = Object.FindObjectOfType<UI_TutorialDialogueSlot>();
		return slot != null ? slot.GetComponentInChildren<TextMeshProUGUI>().text : null;
	}

	[Fact]
	public void AModuleLocksTheControlsShowsItsLinesThenAllowsItsTargetsAfterItsDependenciesAndIsSaved()
	{
		GameManager gm = Play();
		TutorialController ttc = gm.tutorialController;
		Assert.True(ttc.IsActiveModule(TutorialModule.LevelStart));
		Assert.False(notebook.interactable || daemonology.interactable || tab.Interactable);
		Assert.Equal("Welcome, inspector.", Slot());

		// A conversation's end asks for the guidance, which waits for the level start
		gm.dialogueController.StartDialogue("Abel");
		Game.Run(1f);
		Assert.True(ttc.IsActiveModule(TutorialModule.LevelStart));

		// The confirm key moves through the lines (finishing the typing first); then the notebook is allowed
		Game.Press(KeyCode.Return);
		Assert.Equal("Open your notebook.", Slot());
		Game.Press(KeyCode.Return);
		Assert.Equal("Open your notebook.", Slot());
		// A change of language redraws the last line, which still waits for the key
		gm.settingsController.OnValueChanged(SettingType.Language, "Français");
		gm.settingsController.OnValueChanged(SettingType.Language, "English");
		Game.Run(1f);
		Game.Press(KeyCode.Return);
		Assert.Null(Slot());
		Assert.True(notebook.interactable);
		Assert.False(daemonology.interactable || tab.Interactable);
		Assert.True(ttc.HasCompleted(TutorialModule.LevelStart));

		gm.dialogueController.StartDialogue("Abel");
		Game.Run(1f);
		Assert.True(ttc.IsActiveModule(TutorialModule.InvestigationGuidance));
		Assert.Equal("Talk to everyone.", Slot());
		Assert.False(notebook.interactable);

		// Saved before the guidance started; a continued level locks the controls again but for the done modules' targets
		SavedGameData.Level level = new SaveLoadManager().Load("AutoSaveGame").GetLevel(Case);
		Assert.True(level.GetVal("LevelStart", level.tutorials));
		Assert.False(level.GetVal("InvestigationGuidance", level.tutorials));
		EngineLoop.Reset();
		gm = Play(false);
		Assert.False(gm.tutorialController.AnyModuleActive);
		Assert.True(notebook.interactable);
		Assert.False(daemonology.interactable || tab.Interactable);
	}

	[Fact]
	public void TheNextModuleSetToWaitStartsWhenThePreviousIsDone()
	{
		GameManager gm = Play(more: um =>
		{
			TutorialBox found = Module(um, TutorialModule.EvidenceFound_Prompt);
			Scenes.Set(found, "delayActivationUntilPrevTutorialCleared", true);
			Scenes.Set(um.tutorialObjectsParent.GetComponentInChildren<TutorialBox>(), "next", found);
			um.tutorialDialogueData.list.Add(new TutorialDialogueData { id = TutorialModule.EvidenceFound_Prompt, dialogues = new[] { "You found something." } });
		});
		TutorialController ttc = gm.tutorialController;
		ttc.Activate(TutorialModule.EvidenceFound_Prompt);
		Assert.True(ttc.IsActiveModule(TutorialModule.LevelStart));

		for (int i = 0; i < 3; i++) Game.Press(KeyCode.Return);
		Game.Run(0.2f);
		Assert.True(ttc.IsActiveModule(TutorialModule.EvidenceFound_Prompt));
		Assert.Equal("You found something.", Slot());
	}
}
