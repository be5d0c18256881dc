/*
 * Drives the settings panel the way a player would: each test starts the game, opens the panel and
 * a tab by clicking, and moves dropdowns and sliders by name. It then checks the engine, the audio
 * mixer, the settings controller and the auto-save on disk. Every input is followed by a short
 * Game.Run, so the controls' callbacks and panel transitions finish before anything is asserted.
 * Controls, labels and buttons are all found by GameObject name, which only finds active objects,
 * so a hidden tab's controls can't be reached.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The settings panel opened from the title: each control as the player moves it, then apply, cancel and reset.</summary>
public class SettingsTests
{
	/// <summary>
	/// Starts the game, opens Settings from the title and switches to the given tab, returning the
	/// manager whose controllers the tests inspect.
	/// </summary>
	static GameManager OpenSettings(string tab)
	{
		GameManager gm = Game.Start();
		Click("Settings");
		Click(tab);
		return gm;
	}

	static void Click(string name)
	{
		// The click must land, and the control's name is the failure message, so a hidden or
		// missing button names itself; the half second lets the panel transition finish.
		Assert.True(PointerDevice.Click(GameObject.Find(name)), name);
		Game.Run(0.5f);
	}

	static void Choose(string control, string option)
	{
		Dropdown dropdown = GameObject.Find(control).GetComponent<Dropdown>();
		// Options are matched by their displayed text, so the lookup follows the current language;
		// an unlisted option fails with its text as the message.
		int index = dropdown.options.FindIndex(o => o.text == option);
		Assert.True(index >= 0, option);
		// Setting value raises the dropdown's change event, just as a player's pick would.
		dropdown.value = index;
		Game.Run(0.1f);
	}

	static void Slide(string control, float value)
	{
		// Setting the value fires the slider's change event, as dragging it would.
		GameObject.Find(control).GetComponent<Slider>().value = value;
		Game.Run(0.1f);
	}

	static string Shown(string label)
	{
		return GameObject.Find(label).GetComponent<TextMeshProUGUI>().text;
	}

	[Fact]
	public void DisplaySettingsSetTheScreenQualityVSyncAndCanvasScale()
	{
		GameManager gm = OpenSettings("GraphicsTab");
		// The scaler shows how the canvas adapts to the aspect: a matchWidthOrHeight of 1 matches
		// height and 0 matches width.
		CanvasScaler scaler = Game.um.GetComponent<CanvasScaler>();
		Choose("Resolution", "1280 x 720");
		Choose("ScreenMode", "WINDOWED");
		Choose("GraphicsQuality", "ULTRA");
		Choose("vSyncEnabled", "DISABLED");
		// Each choice takes effect at once, without Apply.
		Assert.Equal(1280, Screen.width);
		Assert.Equal(720, Screen.height);
		Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
		Assert.Equal((int)Quality.Ultra, QualitySettings.GetQualityLevel());
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(1f, scaler.matchWidthOrHeight);

		// The DEV keys set a 16:10 and a wide resolution: narrower than 16:9, the canvas matches the width.
		Game.Press(KeyCode.F6);
		Assert.Equal(1728, Screen.width);
		Assert.Equal(0f, scaler.matchWidthOrHeight);
		Game.Press(KeyCode.F5);
		Assert.Equal(823, Screen.height);
		Assert.Equal(1f, scaler.matchWidthOrHeight);
		// The DEV keys change the resolution but leave the windowed mode chosen above in the
		// current settings.
		Assert.Equal(FullScreenMode.Windowed, gm.settingsController.GetCurrentSettings().fullscreenMode);
	}

	[Fact]
	public void AudioSettingsSetTheMixerInDecibelsAndThePlaybackDevice()
	{
		GameManager gm = OpenSettings("AudioTab");
		Slide("MasterVolume", 0.5f);
		Slide("MusicVolume", 0f);
		Slide("AmbiantVolume", 0.1f);
		Slide("UiVolume", 0.01f);
		Choose("PlaybackDevice", "SPEAKER");
		// Slider values become decibels as 20·log10(v): 0.5 gives about -6.02 dB, 0.1 gives -20
		// and 0.01 gives -40, while 0 is set to the -80 floor.
		Assert.Equal(-6.0206f, gm.masterAudioController.GetParameter("MasterVolume"), 3);
		Assert.Equal(-80f, gm.masterAudioController.GetParameter("MusicVolume"));
		Assert.Equal(-20f, gm.masterAudioController.GetParameter("AmbiantVolume"), 3);
		Assert.Equal(-40f, gm.masterAudioController.GetParameter("UiVolume"), 3);
		// The label shows the slider as a percentage.
		Assert.Equal("50", Shown("MasterVolumeValue"));
		Assert.Equal(PlaybackDevice.Speaker, gm.settingsController.GetCurrentSettings().playbackDevice);
	}

	[Fact]
	public void GameplaySettingsSetZoomSensitivityBloodBrightnessAndTestimonyAutoPause()
	{
		// The save is written between the reset and a start with reset: false, so the controller's
		// first state comes from this file rather than the defaults.
		Game.Reset();
		SavedGameData data = new SavedGameData { version = 0.4f, achievements = new string[0], levels = new SavedGameData.Level[0] };
		data.settings = new SavedGameData.Settings { currentLanguage = "English", resolutionWidth = 1920, resolutionHeight = 1080, zoomSensitivity = 50, enableTestimonyAutoPause = true };
		new SaveLoadManager().Save("AutoSaveGame", data);
		GameManager gm = Game.Start(reset: false);
		Assert.True(gm.settingsController.enableTestimonyAutoPause);
		Click("Settings");
		Slide("ZoomSensitivity", 0.25f);
		// Zoom sensitivity maps 0.25 to a camera sensitivity of 0.5 and 0 to 0.02, labelled 1, so
		// the bottom of the slider still leaves a nonzero sensitivity.
		Assert.Equal(0.5f, gm.inputController.camSensitivity, 4);
		Slide("ZoomSensitivity", 0f);
		Assert.Equal(0.02f, gm.inputController.camSensitivity, 4);
		Assert.Equal("1", Shown("ZoomSensitivityValue"));
		Choose("Blood", "ENABLED");
		Choose("TestimonyAutoPause", "DISABLED");
		Assert.False(gm.settingsController.enableTestimonyAutoPause);
		Slide("Brightness", 0.3f);
		Assert.True(gm.settingsController.enableBlood);
		// Brightness is kept as a percentage: 0.3 becomes 30.
		Assert.Equal(30f, gm.settingsController.GetCurrentSettings().brightness, 3);
		Click("Apply");
		// Apply writes the auto-save, which a new SaveLoadManager reads back from disk.
		Assert.False(new SaveLoadManager().Load("AutoSaveGame").settings.enableTestimonyAutoPause);
		// The default turns it on again, and its dropdown shows it.
		Click("ResetToDefault");
		Assert.True(gm.settingsController.enableTestimonyAutoPause);
		Dropdown autoPause = GameObject.Find("TestimonyAutoPause").GetComponent<Dropdown>();
		Assert.Equal("ENABLED", autoPause.options[autoPause.value].text);
	}

	[Fact]
	public void LanguageChangesTheMenusTexts()
	{
		OpenSettings("GraphicsTab");
		Choose("ScreenMode", "WINDOWED");
		Click("GameplayTab");
		Choose("Language", "Français");
		Assert.Equal("French", LocalizationManager.CurrentLanguage);
		Click("GraphicsTab");
		Dropdown screenMode = GameObject.Find("ScreenMode").GetComponent<Dropdown>();
		Assert.Equal(new[] { "PLEIN ÉCRAN EXCLUSIF", "FENÊTRE PLEIN ÉCRAN", "FENÊTRE MAXIMISÉE", "FENÊTRÉ" }, screenMode.options.ConvertAll(o => o.text));
		// The rebuilt lists keep showing the current values, so their first option can be chosen.
		Assert.Equal("FENÊTRÉ", screenMode.options[screenMode.value].text);
		Choose("ScreenMode", "PLEIN ÉCRAN EXCLUSIF");
		Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
		Click("SettingsBack");

		SceneManager.RegisterSceneBuilder("Gluttony Case", () => Level.Build());
		Click("NewGame");
		Click("Gluttony Case");
		// The loading panel's lore text is translated along with the menus.
		Game.Until(() => Game.Panel<LoadingPanel>(PanelGroupType.System, "levelLoading").IsVisible());
		TextMeshProUGUI lore = GameObject.Find("levelLoading/loreText").GetComponent<TextMeshProUGUI>();
		Assert.Equal("Chargement de l'affaire de la gourmandise.", lore.text);

		// In the level, before any daemon is known, the language changes back everywhere.
		Game.Until(() => Game.gm.levelController != null);
		// After the level is up, Continue and Escape reach the pause menu, whose settings change
		// the language again.
		Game.Run(1f);
		Click("Continue");
		Game.Run(0.5f);
		Game.Press(KeyCode.Escape);
		Click("Settings");
		Click("GameplayTab");
		Choose("Language", "English");
		// The lore label found on the loading panel is retranslated in place.
		Assert.Equal("Loading the Gluttony Case.", lore.text);
	}

	[Fact]
	public void ApplySavesCancelRestoresResetGivesTheDefaultsAndClosingSaves()
	{
		GameManager gm = OpenSettings("AudioTab");
		Assert.True(GameObject.Find("AudioSettings").activeSelf);
		// A null here means only the audio tab's page is active.
		Assert.Null(GameObject.Find("GraphicsSettings"));
		Slide("MasterVolume", 0.5f);
		Click("Apply");
		Assert.Equal(50f, new SaveLoadManager().Load("AutoSaveGame").settings.masterVolume);

		Slide("MasterVolume", 0.2f);
		// Cancel drops the unsaved 0.2 and brings both the label and the mixer back to the applied
		// 50.
		Click("Cancel");
		Assert.Equal("50", Shown("MasterVolumeValue"));
		Assert.Equal(-6.0206f, gm.masterAudioController.GetParameter("MasterVolume"), 3);

		// Reset to default saves at once, without Apply, and restores every tab, the screen mode
		// included.
		Click("ResetToDefault");
		Assert.Equal(100f, new SaveLoadManager().Load("AutoSaveGame").settings.masterVolume);
		Click("GraphicsTab");
		Dropdown screenMode = GameObject.Find("ScreenMode").GetComponent<Dropdown>();
		Assert.Equal("FULL SCREEN WINDOW", screenMode.options[screenMode.value].text);
		Click("AudioTab");
		Assert.Equal("100", Shown("MasterVolumeValue"));
		// 100 on the slider is 0 dB.
		Assert.Equal(0f, gm.masterAudioController.GetParameter("MasterVolume"));

		Slide("MasterVolume", 0.3f);
		// Leaving by the back button saves the pending 0.3 and returns to the title.
		Click("SettingsBack");
		Assert.Equal(30f, new SaveLoadManager().Load("AutoSaveGame").settings.masterVolume, 3);
		Assert.True(Game.Panel<TitlePanel>(PanelGroupType.System, "title").IsVisible());
		Assert.False(Game.Panel<SettingsPanel>(PanelGroupType.System, "settings").IsVisible());
	}
}
