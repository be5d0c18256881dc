/*
 * Runs a DEMO build from its start and checks its kiosk behaviour: the trailer, the loading panel
 * with its lore and language, the timed end, the idle reload and the mailing list file. The last
 * test checks that a DEV build shows an FPS counter and a RELEASE build does not.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>The kiosk features of a DEMO build, and the FPS counter of a DEV build.</summary>
public class DemoTests
{
	/// <summary>A DEMO build goes from the splash straight into the first case: its loading panel, not the title, ends the start.</summary>
	static GameManager StartDemo()
	{
		// The case is registered as a scene builder before the start because the demo loads it
		// itself. The manager and UI are looked up and stored in Game by hand, since Game.Start is
		// not called here.
		Game.Reset();
		SceneManager.RegisterSceneBuilder("Two Brothers Case", () => Level.Build());
		Scenes.Start(BuildMode.DEMO);
		Game.Run(1f);
		Game.Press(KeyCode.Space);
		Game.Until(() => GameObject.Find("demoLevelLoading/Continue") != null, 30f);
		Game.um = Object.FindObjectOfType<UIManager>();
		return Game.gm = Object.FindObjectOfType<GameManager>();
	}

	static void Click(string name)
	{
		Assert.True(PointerDevice.Click(GameObject.Find(name)), name);
		Game.Run(0.5f);
	}

	static VideoPlayer Trailer()
	{
		return GameObject.Find("Trailer").GetComponent<VideoPlayer>();
	}

	[Fact]
	public void DemoLoadsTheCasePlaysTheTrailerShowsTheLoreAndEndsAfterItsTime()
	{
		GameManager gm = StartDemo();
		gm.demoDuration = 5;
		Assert.Equal(GameMode.Gameplay, GameManager.Mode);
		Assert.True(Trailer().enabled);
		Assert.False(Cursor.visible);
		// Space stops the trailer that plays on load, and the cursor, hidden while the trailer
		// plays, becomes visible again.
		Game.Press(KeyCode.Space);
		Assert.False(Trailer().enabled);
		Assert.True(Cursor.visible);

		Click("demoLevelLoading/Continue");
		UI_DemoLorePanel lore = Game.Panel<UI_DemoLorePanel>(PanelGroupType.System, "demolore");
		Assert.True(lore.IsVisible());
		Assert.Equal("Loading the Two Brothers Case.", lore.transform.Find("text").GetComponent<TextMeshProUGUI>().text);
		Click("LoreContinue");
		Assert.False(lore.IsVisible());
		Assert.True(Game.um.GetPanelGroup(PanelGroupType.HUD).IsVisible());

		UI_DemoEndPanel end = Game.Panel<UI_DemoEndPanel>(PanelGroupType.System, "demoend");
		// demoDuration is 5, yet the end panel is still hidden after 6 seconds and shown after 8.
		// Its reset button is absent at first and present 3 seconds later, together with the quit
		// button.
		Game.Run(6f);
		Assert.False(end.IsVisible());
		Game.Run(2f);
		Assert.True(end.IsVisible());
		Assert.Null(GameObject.Find("DemoReset"));
		Game.Run(3f);
		Assert.NotNull(GameObject.Find("DemoQuit"));
		Click("DemoReset");
		Game.Run(0.5f);
		Assert.False(end.IsVisible());
		Assert.True(Game.Panel<LoadingPanel>(PanelGroupType.System, "demoLevelLoading").IsVisible());
	}

	[Fact]
	public void DemoLoadingPanelsLoreFollowsALanguageChosenFromIt()
	{
		StartDemo();
		Game.Press(KeyCode.Space);
		Click("demoLevelLoading/LoadingSettings");
		Click("GameplayTab");
		Dropdown language = GameObject.Find("Language").GetComponent<Dropdown>();
		// The option is picked by its text, so the test does not depend on the order of the
		// languages in the dropdown.
		language.value = language.options.FindIndex(o => o.text == "Français");
		Game.Run(0.1f);
		Assert.Equal("Chargement de l'affaire des deux frères.", GameObject.Find("demoLevelLoading/loreText").GetComponent<TextMeshProUGUI>().text);
	}

	[Fact]
	public void IdleDemoReloadsTheCaseWithItsTrailerButNotWhileTheTrailerPlays()
	{
		GameManager gm = StartDemo();
		// With inactivityDuration 5, six idle seconds after the trailer is stopped start a reload:
		// the Continue button goes away and the trailer plays again. Another six seconds with the
		// trailer playing start nothing, so Continue stays.
		gm.inactivityDuration = 5;
		Game.Press(KeyCode.Space);
		Assert.False(Trailer().enabled);
		Game.Run(6f);
		Assert.Null(GameObject.Find("demoLevelLoading/Continue"));
		Game.Until(() => Trailer().enabled, 30f);
		Game.Run(6f);
		Assert.NotNull(GameObject.Find("demoLevelLoading/Continue"));
		Assert.True(Trailer().enabled);
	}

	[Fact]
	public void MailingListAppendsTheEntryToItsFile()
	{
		StartDemo();
		UI_TextOutputter list = Game.Panel<UI_TextOutputter>(PanelGroupType.System, "mailingList");
		list.Show();
		Game.Run(0.5f);
		// The button reads Skip while the entry is empty and OK once text is typed.
		Assert.Equal("Skip", list.transform.Find("buttonText").GetComponent<TextMeshProUGUI>().text);
		GameObject.Find("MailingListInput").GetComponent<TMP_InputField>().text = "reader@example.com";
		Assert.Equal("OK", list.transform.Find("buttonText").GetComponent<TextMeshProUGUI>().text);
		Click("MailingListOK");
		Assert.False(list.IsVisible());
		// The file sits one folder above the data path and receives the entry followed by a
		// newline.
		Assert.Equal("reader@example.com" + System.Environment.NewLine, File.ReadAllText(Path.Combine(Application.dataPath, "..", "subscriptions.txt")));
	}

	[Fact]
	public void FpsCounterShowsTheFrameRateInDevBuildsOnly()
	{
		Game.Start(BuildMode.DEV);
		// One second of frames at 1/60 second each gives exactly 60.00 FPS, shown in green.
		EngineLoop.Run(1f, 1f / 60f);
		Text fps = GameObject.Find("FPS").GetComponent<Text>();
		Assert.Equal("60.00 FPS", fps.text);
		Assert.Equal(Color.green, fps.color);
		Game.Start(BuildMode.RELEASE);
		Assert.Null(GameObject.Find("FPS"));
	}
}
