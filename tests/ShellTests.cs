/*
 * Checks the game's shell from the player's side: the first and later starts with their auto-save,
 * the title menu in release and dev builds, case locks, the credits and the pause menu. Tests that
 * need a particular save call Game.Reset, write the file with SaveLoadManager, then start with
 * reset: false so that file is what the start reads. Shown relies on GameObject.Find returning
 * only active objects, so it tells whether a menu entry is currently displayed.
 */
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start, the title menu and the pause menu, as the player meets them.</summary>
public class ShellTests
{
	/// <summary>
	/// Builds a save with the first two cases unlocked and the Cathedral Case locked, and settings
	/// unlike the defaults (1280 x 720, half volume, low quality), so a start that reads it can be
	/// told apart from one that doesn't.
	/// </summary>
	static SavedGameData Save(float version, string continueLevel, string language)
	{
		return new SavedGameData
		{
			version = version,
			continueLevelId = continueLevel,
			achievements = new string[0],
			levels = new[]
			{
				new SavedGameData.Level { id = "Two Brothers Case", unlocked = true },
				new SavedGameData.Level { id = "Gluttony Case", unlocked = true },
				new SavedGameData.Level { id = "Cathedral Case" }
			},
			settings = new SavedGameData.Settings { currentLanguage = language, resolutionWidth = 1280, resolutionHeight = 720, masterVolume = 50, graphicsQuality = Quality.Low }
		};
	}

	static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	static void Click(string name)
	{
		Assert.True(PointerDevice.Click(GameObject.Find(name)), name);
		Game.Run(0.5f);
	}

	[Fact]
	public void FirstStartSavesDefaultSettingsAppliesThemAndShowsTheTitle()
	{
		GameManager gm = Game.Start();

		// With no save present, the start writes one holding the defaults checked below.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AutoSaveGame.lwu")));
		SavedGameData.Settings saved = new SaveLoadManager().Load("AutoSaveGame").settings;
		Assert.Equal("English", saved.currentLanguage);
		Assert.Equal(1920, saved.resolutionWidth);
		Assert.Equal(FullScreenMode.FullScreenWindow, saved.fullscreenMode);
		Assert.Equal(100f, saved.masterVolume);
		Assert.Equal(Quality.High, saved.graphicsQuality);

		Assert.Equal("English", LocalizationManager.CurrentLanguage);
		Assert.Equal("Windowed", LocalizationManager.GetTranslation("UI/Settings/Windowed"));
		Assert.Equal((int)Quality.High, QualitySettings.GetQualityLevel());
		// Full music volume is 0 dB on the mixer, and the camera sensitivity starts at 1.
		Assert.Equal(0f, gm.masterAudioController.GetParameter("MusicVolume"));
		Assert.Equal(1f, gm.inputController.camSensitivity);

		Assert.True(SceneManager.GetSceneByName("UI").isLoaded);
		Assert.True(Game.Panel<TitlePanel>(PanelGroupType.System, "title").IsVisible());
		Assert.False(Game.Panel<LoadingPanel>(PanelGroupType.System, "titleLoading").IsVisible());
		Assert.True(Cursor.visible);
		// At the title the game is in System mode with a visible cursor, and the title's loading
		// panel is already gone.
		Assert.Equal(GameMode.System, GameManager.Mode);
	}

	[Fact]
	public void NextStartReadsTheSaveAndReplacesAnOutdatedOrCorruptOne()
	{
		Game.Reset();
		// A 0.4 save is accepted whole: its continue case, language, resolution and half volume
		// (20·log10 0.5 ≈ -6.02 dB) are applied.
		new SaveLoadManager().Save("AutoSaveGame", Save(0.4f, "Gluttony Case", "French"));
		GameManager gm = Game.Start(reset: false);
		Assert.Equal("Gluttony Case", gm.data.continueLevelId);
		Assert.Equal("French", LocalizationManager.CurrentLanguage);
		Assert.Equal(1280, Screen.width);
		Assert.Equal(20f * Mathf.Log10(0.5f), gm.masterAudioController.GetParameter("MasterVolume"), 3);
		Assert.Equal((int)Quality.Low, QualitySettings.GetQualityLevel());

		Game.Reset();
		// A 0.3 save is treated as outdated: its continue case is forgotten and a default 0.4 save
		// in English replaces it on disk.
		new SaveLoadManager().Save("AutoSaveGame", Save(0.3f, "Gluttony Case", "French"));
		gm = Game.Start(reset: false);
		Assert.Null(gm.data.continueLevelId);
		Assert.Equal("English", LocalizationManager.CurrentLanguage);
		SavedGameData replaced = new SaveLoadManager().Load("AutoSaveGame");
		Assert.Equal(0.4f, replaced.version);
		Assert.Equal("English", replaced.settings.currentLanguage);

		Game.Reset();
		// Bytes that don't read as a save make the start fall back to the defaults (1920 wide) and
		// rewrite the file.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "AutoSaveGame.lwu"), new byte[] { 1, 2, 3, 4 });
		gm = Game.Start(reset: false);
		Assert.Equal(1920, Screen.width);
		Assert.Equal("English", new SaveLoadManager().Load("AutoSaveGame").settings.currentLanguage);
	}

	[Fact]
	public void TitleMenuOffersContinueForASavedCaseListsTheUnlockedCasesAndQuits()
	{
		// Without a save, a release build offers only the first case and shows no Continue, Resume
		// or Edit entry.
		Game.Start(BuildMode.RELEASE);
		Assert.False(Shown("Continue"));
		Assert.False(Shown("Resume"));
		Assert.False(Shown("Edit"));
		Click("NewGame");
		Assert.True(Shown("Two Brothers Case"));
		Assert.False(Shown("Gluttony Case"));
		Click("Back");
		Assert.True(Shown("NewGame"));
		Click("Quit");
		Assert.True(Application.quitRequested);

		Game.Reset();
		new SaveLoadManager().Save("AutoSaveGame", Save(0.4f, "Gluttony Case", "English"));
		// With the save, unlocked cases appear and the locked Cathedral Case stays hidden;
		// Continue goes straight to the saved case's loading in Gameplay mode.
		GameManager gm = Game.Start(BuildMode.RELEASE, reset: false);
		Click("NewGame");
		Assert.True(Shown("Gluttony Case"));
		Assert.False(Shown("Cathedral Case"));
		Click("Back");
		Click("Continue");
		Game.Until(() => Game.Panel<LoadingPanel>(PanelGroupType.System, "levelLoading").IsVisible());
		Assert.Equal("Gluttony Case", GameManager.CurrentLevelName);
		Assert.Equal(GameMode.Gameplay, GameManager.Mode);
	}

	[Fact]
	public void DevBuildsShowEveryCaseAndTheEditEntry()
	{
		// Dev builds show the locked cases too and add the Edit entry.
		Game.Start(BuildMode.DEV);
		Assert.True(Shown("Edit"));
		Click("NewGame");
		Assert.True(Shown("Gluttony Case"));
		Assert.True(Shown("Cathedral Case"));
	}

	[Fact]
	public void ACaseLockAlsoSwitchesTheLightAndSoundItLists()
	{
		GameManager gm = Game.Start(BuildMode.RELEASE);
		// The lock's component list is filled by hand, then OnLoadData runs again so the enabler
		// applies the unlock state to it: while the case is locked the listed light and sound are
		// disabled, and unlocking enables them.
		SaveLoadEnabler gluttony = GameObject.Find("Gluttony Case Lock").GetComponent<SaveLoadEnabler>();
		Light light = gluttony.gameObject.AddComponent<Light>();
		AudioSource sound = gluttony.gameObject.AddComponent<AudioSource>();
		gluttony.components = new Component[] { light, sound };
		gm.OnLoadData(gm.data);
		Assert.False(light.enabled);
		Assert.False(sound.enabled);
		gm.data.UnlockLevel("Gluttony Case");
		gm.OnLoadData(gm.data);
		Assert.True(light.enabled);
		Assert.True(sound.enabled);
	}

	[Fact]
	public void CreditsEndOnAnyKeyOnlyOnceSkippingIsAllowed()
	{
		Game.Start();
		CreditsPanel credits = Game.Panel<CreditsPanel>(PanelGroupType.System, "credits");
		Click("Credits");
		Assert.True(credits.IsVisible());
		// The credits hide the cursor while they play.
		Assert.False(Cursor.visible);
		// A key half a second in is ignored; after a further 3.5 s the same key closes the credits
		// and brings the cursor back.
		Game.Press(KeyCode.Space);
		Game.Run(0.5f);
		Assert.True(credits.IsVisible());
		Game.Run(3f);
		Game.Press(KeyCode.Space);
		Game.Run(0.5f);
		Assert.False(credits.IsVisible());
		Assert.True(Cursor.visible);
	}

	[Fact]
	public void PauseActionPausesAndResumeContinuesTheGame()
	{
		Game.Start();
		// The hidden HUD's controls take no clicks, at the title or behind the pause menu.
		Assert.False(PointerDevice.Click(GameObject.Find("Notebook")));
		Game.Play("Gluttony Case", () => Level.Build());
		BasePanelGroup hud = Game.um.GetPanelGroup(PanelGroupType.HUD);
		// Escape pauses: time stops, the title panel returns with Resume instead of Continue, and
		// the hidden HUD refuses the Notebook click.
		Game.Press(KeyCode.Escape);
		Game.Run(0.5f);
		Assert.False(PointerDevice.Click(GameObject.Find("Notebook")));
		Assert.True(GameManager.GamePaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Game.Panel<TitlePanel>(PanelGroupType.System, "title").IsVisible());
		Assert.True(Shown("Resume"));
		Assert.False(Shown("Continue"));
		Assert.False(hud.IsVisible());

		Click("Resume");
		Assert.False(GameManager.GamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Game.Panel<TitlePanel>(PanelGroupType.System, "title").IsVisible());
		// Resume restores the time scale and the HUD, whose Notebook now opens the investigation
		// panel.
		Assert.True(hud.IsVisible());
		Click("Notebook");
		Assert.True(Game.Panel<BasePanel>(PanelGroupType.HUD, "investigation").IsVisible());
	}

	[Fact]
	public void PauseIsRefusedWhileTheSettingsOrALevelLoadingPanelIsShown()
	{
		GameManager gm = Game.Start();
		Game.Play("Gluttony Case", () => Level.Build());
		Game.Press(KeyCode.Escape);
		Game.Run(0.5f);
		Click("Settings");
		// Escape while the settings panel is open leaves the game paused rather than resuming it.
		Game.Press(KeyCode.Escape);
		Game.Run(0.5f);
		Assert.True(GameManager.GamePaused);
		Click("SettingsBack");
		Click("Resume");

		// A case chosen from the pause menu loads behind the loading panel, which the pause action must not cover.
		SceneManager.RegisterSceneBuilder("Cathedral Case", () => Level.Build());
		gm.OnLevelSelected("Cathedral Case", GameMode.Gameplay, true, true);
		Game.Until(() => Game.Panel<LoadingPanel>(PanelGroupType.System, "levelLoading").IsVisible());
		Game.Press(KeyCode.Escape);
		Game.Run(0.5f);
		// Escape during the level loading neither pauses nor brings back the title.
		Assert.False(GameManager.GamePaused);
		Assert.False(Game.Panel<TitlePanel>(PanelGroupType.System, "title").IsVisible());
	}
}
