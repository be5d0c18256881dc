/*
 * Tests playing a level through GameManager: loading it, the case intro, timed sound events,
 * auto-save and reload, moving on to the next case, and the ending. Each test starts the game with
 * Game.Start, builds the level in the callback it passes to Game.Play, and runs the engine loop
 * with Game.Run or Game.Until before reading state. With newGame false, Play applies saved level
 * data set beforehand, which is how player position and actor portraits are put in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
	/// <summary>An actor holding one dialogue node of one line, as its dialogue asset would.</summary>
	public static NonPlayerActor Speaker(string name, string node)
	{
		// The actor's dialogue container holds only the named node, whose single line reads "...".
		NonPlayerActor actor = new GameObject(name).AddComponent<NonPlayerActor>();
		actor.dialogueContainer = ScriptableObject.CreateInstance<ActorDialogueContainer>();
		StaticDialogueNode asset = ScriptableObject.CreateInstance<StaticDialogueNode>();
		asset.data = new DialogueNode(node) { lines = new List<DialogueLine> { new DialogueLine { text = "..." } } };
		Scenes.Set(actor.dialogueContainer, "nodes", new List<StaticDialogueNode> { asset });
		return actor;
	}

	[Fact]
	public void LoadsTheLevelStartsItAndAppliesSavedProgress()
	{
		GameManager gm = Game.Start();
		// The first level's saved data is set before Play so the continued level picks it up. The
		// quaternion (0, 0.7071068, 0, 0.7071068) is a 90° turn about y, since 0.7071068 is both
		// sin 45° and cos 45°; the rotation assert below checks exactly that.
		gm.data.levels[0].playerPosition = new[] { 4f, 0f, -2f };
		gm.data.levels[0].playerRotation = new[] { 0f, 0.7071068f, 0f, 0.7071068f };
		gm.data.levels[0].actors = new[] { new SavedGameData.Actor { ID = "Gideon", neutralPortraitID = "Sad" } };
		LevelController lc = Game.Play("Two Brothers Case", () =>
		{
			LevelController level = Level.Build();
			level.ld.startTitle = "Start";
			level.ld.startDescription = "The first case";
			new GameObject("Gideon").AddComponent<NonPlayerActor>();
			Speaker("Event", "Event_CaseIntro");
		}, newGame: false);
		Assert.Equal(GameMode.Gameplay, GameManager.Mode);
		Assert.True(Game.Panel<MessagePanel>(PanelGroupType.HUD, "message").IsVisible());
		UI_TitleCardPanel titleCard = Game.Panel<UI_TitleCardPanel>(PanelGroupType.System, "titleCard");
		Assert.True(titleCard.IsVisible());
		Assert.Equal("Two Brothers Case", titleCard.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
		Assert.Equal(new Vector3(4f, 0f, -2f), lc.GetPlayer().transform.position);
		Assert.Equal(90f, lc.GetPlayer().transform.rotation.eulerAngles.y, 2);
		Assert.Equal("Sad", lc.GetActor("Gideon").neutralPortraitID);
		// A level continued from a saved place skips the case's intro.
		Game.Run(5f);
		Assert.False(gm.dialogueController.DialogueActive);
	}

	[Fact]
	public void ANewGameOpensOnTheCaseIntro()
	{
		GameManager gm = Game.Start();
		// This is the same intro node as in the previous test, but in a new game, so five seconds
		// later the intro dialogue is still running.
		Game.Play("Two Brothers Case", () => { Level.Build(); Speaker("Event", "Event_CaseIntro"); });
		Game.Run(5f);
		Assert.True(gm.dialogueController.DialogueActive);
		Assert.True(Game.Panel<BasePanel>(PanelGroupType.HUD, "dialogue").IsVisible());
	}

	[Fact]
	public void ASoundEventPlaysOnceWhenTheTimeLinePassesItsTime()
	{
		GameManager gm = Game.Start();
		Game.Play("Two Brothers Case", () =>
		{
			Level.Build();
			AudioController ac = Object.FindObjectOfType<AudioController>();
			ac.debug = true;
			// The gong is for Abel's testimony; no one is questioned here.
			ac.soundEvents = new[]
			{
				new AudioController.SoundEvent { name = "Bell", time = 1.01f },
				new AudioController.SoundEvent { name = "Gong", time = 1.01f, validActorContradictions = new[] { new AudioController.ActorContradictionPairs { actorID = "Abel" } } }
			};
		});
		int bells = 0;
		// Only log messages announcing the Bell's trigger are counted.
		Application.LogCallback count = (message, trace, type) => { if (message.StartsWith("Triggering SoundEvent : Bell")) bells++; };
		Application.logMessageReceived += count;
		// The player plays the time line past the events' time.
		gm.timelineController.IsPaused = false;
		Assert.Equal(0, Game.Exceptions(() => Game.Run(2f)));
		// The handler is removed before asserting, so it cannot count messages from later tests.
		Application.logMessageReceived -= count;
		// Exactly one Bell means that passing its time triggers it only once.
		Assert.Equal(1, bells);
	}

	[Fact]
	public void AutoSaveWritesTheLevelAndReadingItBackRestoresIt()
	{
		GameManager gm = Game.Start();
		System.Action build = () => { Level.Build(); new GameObject("Gideon").AddComponent<NonPlayerActor>(); };
		LevelController lc = Game.Play("Gluttony Case", build);
		// Position and portrait are changed after loading, so the values found after the restart
		// can only have come from the save.
		lc.GetPlayer().WarpToWaypoint(new Vector3(1f, 0f, 5f));
		lc.GetActor("Gideon").neutralPortraitID = "Angry";
		gm.AutoSave();
		Assert.True(new SaveLoadManager().Exists("AutoSaveGame"));

		// The game starts again over the same save folder.
		EngineLoop.Reset();
		// With reset false the saved data is kept, and it names the auto-saved case as the one to
		// continue.
		gm = Game.Start(reset: false);
		Assert.Equal("Gluttony Case", gm.data.continueLevelId);
		lc = Game.Play("Gluttony Case", build, newGame: false);
		Assert.Equal(new Vector3(1f, 0f, 5f), lc.GetPlayer().transform.position);
		Assert.Equal("Angry", lc.GetActor("Gideon").neutralPortraitID);
	}

	[Fact]
	public void LoadNextLevelUnlocksAndLoadsTheNextCase()
	{
		GameManager gm = Game.Start();
		LevelController first = Game.Play("Two Brothers Case", () => Level.Build());
		// The next case's scene is registered here so that LoadNextLevel can load it.
		UnityEngine.SceneManagement.SceneManager.RegisterSceneBuilder("Gluttony Case", () => Level.Build());
		gm.LoadNextLevel();
		// This waits up to 30 seconds for a new, non-null level controller, which shows the next
		// level has taken over.
		Game.Until(() => gm.levelController != first && gm.levelController != null, 30f);
		Assert.True(gm.data.GetLevel("Gluttony Case").unlocked);
		Assert.Equal("Gluttony Case", gm.data.continueLevelId);
		Assert.Equal("Gluttony Case", gm.sceneController.GetCurrentLevel());
		// The first case's scene is unloaded once the next one is in.
		Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Two Brothers Case").isLoaded);
	}

	[Fact]
	public void AfterTheEndingLoadNextLevelRollsTheCredits()
	{
		GameManager gm = Game.Start();
		Game.Play("Cathedral Case Ending", () => Level.Build(), newGame: false);
		// The ending has no next case, so LoadNextLevel unlocks the achievement and rolls the
		// credits instead.
		gm.LoadNextLevel();
		Game.Run(1f);
		Assert.Contains("Age_of_Truth", gm.achievementsController.UnlockedAchievements);
		Assert.True(Game.Panel<CreditsPanel>(PanelGroupType.System, "credits").IsVisible());
	}

	[Fact]
	public void TheEndingPlayedAgainShowsItsBackgrounds()
	{
		GameManager gm = Game.Start();
		// Two backgrounds; the ending's second line crosses to the second
		UI_CinematicPanel ending = Game.Panel<UI_CinematicPanel>(PanelGroupType.System, "endingCinematic");
		Image first = ending.transform.Find("EndingBackground").GetComponent<Image>();
		Image second = new GameObject("SecondBackground").AddComponent<Image>();
		second.transform.SetParent(ending.transform);
		// There are two backgrounds and two lines, and the second line's transition crosses from
		// the first background to the second.
		Scenes.Set(ending, "bgs", new[] { first, second });
		Scenes.Set(ending, "lines", new[] { new UI_CinematicPanel.Line { id = "", voID = "" }, new UI_CinematicPanel.Line { id = "", voID = "", transition = true } });
		Game.Play("Cathedral Case Ending", () => Level.Build(), newGame: false);
		Game.um.ShowEnding();
		Game.Until(() => Game.Panel<CreditsPanel>(PanelGroupType.System, "credits").IsVisible());

		// The ending's case played again
		gm.levelController = null;
		Game.Play("Cathedral Case Ending", () => Level.Build(), newGame: false);
		Game.um.ShowEnding();
		Game.Run(2.5f);
		Assert.True(first.gameObject.activeSelf);
		// Two and a half seconds into the replay, the first background is active and fully opaque
		// again, not left as the first run's crossing ended it.
		Assert.Equal(1f, first.canvasRenderer.GetAlpha());
	}
}
