/*
 * Checks the developer console and the debug keys of DEV and QA builds. Play starts the game in
 * the given build mode and plays a case with an added character whose intro has three lines. The
 * tests then press keys through Game.Press and read the time scale, the panels and the dialogue
 * text.
 */
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;

public class ConsoleTests
{
	const string Case = "Gluttony Case";

	/// <summary>The level, with a character whose intro is three lines long.</summary>
	static GameManager Play(BuildMode mode = BuildMode.DEV)
	{
		GameManager gm = Game.Start(mode);
		Game.Play(Case, () =>
		{
			Level.Build();
			DialogueNode intro = new DialogueNode("Abel_Intro");
			foreach (string text in new[] { "One.", "Two.", "Three." }) intro.lines.Add(new DialogueLine(text) { audioEventID = "", voiceOverID = "" });
			StaticDialogueNode asset = ScriptableObject.CreateInstance<StaticDialogueNode>();
			asset.data = intro;
			ActorDialogueContainer dialogue = ScriptableObject.CreateInstance<ActorDialogueContainer>();
			Scenes.Set(dialogue, "nodes", new System.Collections.Generic.List<StaticDialogueNode> { asset });
			NonPlayerActor abel = new GameObject("Abel").AddComponent<NonPlayerActor>();
			abel.dialogueContainer = dialogue;
			Scenes.Blank(abel);
		});
		return gm;
	}

	/// <summary>
	/// Reads the text of the last dialogue slot in the HUD dialogue panel, with inactive slots
	/// included in the search.
	/// </summary>
	static string Line()
	{
		UI_DialogueSlot[] slots = Game.Panel<UI_DialoguePanel>(PanelGroupType.HUD, "dialogue").GetComponentsInChildren<UI_DialogueSlot>(true);
		return slots[slots.Length - 1].GetComponentInChildren<TextMeshProUGUI>(true).text;
	}

	[Fact]
	public void TheBackQuoteKeyShowsTheConsoleAndATypedCommandRunsItsAction()
	{
		GameManager gm = Play();
		Game.Press(KeyCode.BackQuote);
		Assert.True(gm.console.isVisible);
		UI_InputField field = GameObject.Find("ConsoleInput").GetComponent<UI_InputField>();
		// A known command with a valid argument sets the scale to 2 and clears the field. The
		// unknown command that follows leaves the scale at 2.
		field.text = "SetTimeScale 2";
		Game.Press(KeyCode.Return);
		Assert.Equal(2f, gm.timelineController.GetTimeScale());
		Assert.Equal("", field.text);
		field.text = "Fly 3";
		Game.Press(KeyCode.Return);
		Assert.Equal(2f, gm.timelineController.GetTimeScale());
		// A command that fails (a time scale that is no number, a wrong argument) is refused too; the keys still work after it
		field.text = "SetTimeScale fast";
		Game.Press(KeyCode.Return);
		field.text = "SetLOSFunction maybe";
		Game.Press(KeyCode.Return);
		Assert.Equal(2f, gm.timelineController.GetTimeScale());

		// Hidden, it runs nothing
		Game.Press(KeyCode.BackQuote);
		Assert.False(gm.console.isVisible);
		field.text = "SetTimeScale 3";
		Game.Press(KeyCode.Return);
		Assert.Equal(2f, gm.timelineController.GetTimeScale());
	}

	[Fact]
	public void TheDeveloperKeysSkipALineOrTheConversationAndShowTheEnding()
	{
		GameManager gm = Play();
		gm.dialogueController.StartDialogue("Abel");
		Game.Run(0.5f);
		Assert.Equal("One.", Line());
		// D moves to the next line. S skips the rest of the conversation, which leaves its last
		// line in the slot while the panel is hidden.
		Game.Press(KeyCode.D);
		Game.Run(0.1f);
		Assert.Equal("Two.", Line());
		Game.Press(KeyCode.S);
		Game.Run(0.5f);
		Assert.Equal("Three.", Line());
		Assert.False(Game.Panel<UI_DialoguePanel>(PanelGroupType.HUD, "dialogue").IsVisible());

		// N plays the ending; when it is over the game is complete
		SteamUserStats.ResetAllStats(true);
		// The stats were reset just above, so the achievement check below can only pass if this
		// run of the ending reaches the credits.
		Game.Press(KeyCode.N);
		Game.Run(1f);
		Assert.True(Game.Panel<UI_CinematicPanel>(PanelGroupType.System, "endingCinematic").IsVisible());
		Game.Until(() => Game.Panel<CreditsPanel>(PanelGroupType.System, "credits").IsVisible());
		bool achieved;
		Assert.True(SteamUserStats.GetAchievement("Age_of_Truth", out achieved) && achieved);
	}

	[Fact]
	public void TheQAKeysTurnThePlaybackAndHideTheUI()
	{
		GameManager gm = Play(BuildMode.QA);
		TimelineController tc = gm.timelineController;
		Game.Press(KeyCode.Alpha6);
		Assert.Equal(2f, tc.GetTimeScale());
		// Time 10 leaves room to play backwards. R reverses the scale from 2 to -2, and 3 keeps
		// the reverse direction at speed 1. Y plays forward at 1, and U disables the UI canvas.
		tc.SetTime(10f);
		Game.Press(KeyCode.R);
		Assert.Equal(-2f, tc.GetTimeScale());
		Game.Press(KeyCode.Alpha3);
		Assert.Equal(-1f, tc.GetTimeScale());
		Game.Press(KeyCode.Y);
		Assert.Equal(1f, tc.GetTimeScale());
		Game.Press(KeyCode.U);
		Assert.False(Game.um.GetComponent<Canvas>().enabled);
	}
}
