/*
 * Holds the player's settings, shows them in the settings panel and pushes them into the screen,
 * audio mixer, input, localization and quality systems. Initialize stores the callbacks and
 * controllers and can load and apply stored settings at once; AssignReferences then finds the
 * panel and fills its option lists. Each change, from the panel through OnValueChanged or from a
 * save through OnLoadSettings, goes through a Set method that clamps and stores the value, mirrors
 * it to the panel when one is assigned, and for most settings applies it at once.
 * GetCurrentSettings snapshots the fields for saving.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class SettingsController : MonoBehaviour
{
    /// <summary>
    /// When false, Initialize stores its references but neither loads nor applies settings, so
    /// nothing reaches the engine until a Set method, OnLoadSettings or ResetToDefault runs.
    /// </summary>
    [SerializeField]
    private bool applySettingsAtStart = true;
    /// <summary>
    /// Serialized defaults, read only by LoadDefaultSettings.
    /// </summary>
    [SerializeField]
    private string default_language = "English";
    [SerializeField]
    private FullScreenMode default_screenMode = FullScreenMode.FullScreenWindow;
    [SerializeField]
    private float default_zoomSensitivity = 50;
    [SerializeField]
    private float default_masterVolume = 100;
    [SerializeField]
    private float default_musicVolume = 100;
    [SerializeField]
    private float default_ambiantVolume = 100;
    [SerializeField]
    private float default_uiVolume = 100;
    [SerializeField]
    private PlaybackDevice default_playbackDevice;
    [SerializeField]
    private  float default_brightness = 100;
    [SerializeField]
    private ActiveMode default_enableBlood;
    [SerializeField]
    private ActiveMode default_enableTestimonyAutoPause;
    [SerializeField]
    private Quality defualt_quality = Quality.High;
    [SerializeField]
    private ActiveMode defualt_vSync;

    private SettingsPanel settingsPanel;

    private string currentLanguage;
    private string[] languages;
    /// <summary>
    /// Fills the language dropdown as given; SetLanguage accepts either these display names or
    /// language IDs, so an entry outside ConvertLanguageNametoID's table passes through unchanged
    /// as an ID.
    /// </summary>
    [SerializeField]
    private string[] languageDisplayNames;
    private UnityAction onLanguageChange;
    private UnityAction onQualityChange;

    /// <summary>
    /// The resolution last passed to Screen.SetResolution, copied from resolution in
    /// ApplyScreenSettings; its height stays 0 until then.
    /// </summary>
    private Resolution appliedResolution;
    /// <summary>
    /// The chosen resolution, written by SetResolution and saved; only width and height are set
    /// here.
    /// </summary>
    private Resolution resolution;
    /// <summary>
    /// Filtered monitor resolutions from InitResolutions, used to build the resolution dropdown.
    /// </summary>
    private Resolution[] resolutions;
    private FullScreenMode fullscreenMode;

    private float brightness;

    private Quality graphicsQuality;
    private bool vSyncEnabled;

    private float masterVolume;
    private float musicVolume;
    private float ambiantVolume;
    private float uiVolume;
    private PlaybackDevice playbackDevice;

    /// <summary>
    /// Scales the 1 to 100 zoom setting into camera sensitivity: 50 gives 2 * 50 / 100 = 1.
    /// </summary>
    private const float zoomSensitivityModifier = 2F;
    private float zoomSensitivity;

    public bool enableTestimonyAutoPause { get; private set; }
    public bool enableBlood { get; private set; }

    public Quality GraphicsQuality
    {
        get
        {
            return graphicsQuality;
        }
    }

    private InputController ic;
    private MasterAudioController mac;

    /// <summary>
    /// Callbacks supplied by the owner in Initialize and AssignReferences; Save, Cancel and
    /// ResetToDefault go through them instead of persisting anything here.
    /// </summary>
    private UnityAction<SavedGameData.Settings> saveSettings;
    private UnityAction loadSettings;
    private UnityAction<float> setCanvasWidthHeightFactor;

    // Public calls
    public void Initialize(GameManager gm, UnityAction onLanguageChange, UnityAction onQualityChange,
        UnityAction<SavedGameData.Settings> saveSettings, UnityAction loadSettings)
    {
        // Must run before any Set or Apply method: ApplyMasterVolume and ApplyCameraSensitivity
        // dereference mac and ic, and ApplyLanguage invokes onLanguageChange, so an earlier call
        // throws a NullReferenceException.
        this.saveSettings = saveSettings;
        this.loadSettings = loadSettings;
        this.onLanguageChange = onLanguageChange;
        this.onQualityChange = onQualityChange;

        mac = gm.masterAudioController;
        ic = gm.inputController;
        
        if (!applySettingsAtStart)
        {
            return;
        }

        // Apply afterwards pushes every current field to the engine in a fixed order, whatever the
        // loadSettings callback changed.
        this.loadSettings.Invoke();
        Apply();
    }

    /// <summary>
    /// Fills the panel's language and resolution lists and the fixed option lists, then shows the
    /// current values; settingsPanel stays null until this runs, which is why each Set method
    /// checks it.
    /// </summary>
    public void AssignReferences(UIManager uiManager)
    {
        settingsPanel = uiManager.GetPanel(PanelGroupType.System, "settings") as SettingsPanel;
        setCanvasWidthHeightFactor = new UnityAction<float>(uiManager.SetCanvasWidthHeightFactor);

        languages = LocalizationManager.GetAllLanguages().ToArray();
        resolutions = InitResolutions();

        string[] resolutionStrings = new string[resolutions.Length];
        for (int i = 0; i < resolutions.Length; i++)
        {
            // Strings are written in reverse, so the last entry of resolutions appears first:
            // 1024x768, 1280x720, 1920x1080 show as "1920 x 1080", "1280 x 720", "1024 x 768".
            // OnValueChanged splits this " x " form back apart.
            resolutionStrings[resolutions.Length - i- 1] = resolutions[i].width + " x " + resolutions[i].height;
        }

        // If Initialize already applied settings, its ApplyScreenSettings skipped scaling because
        // the canvas callback was still null; this call catches up now that it is set.
        ApplyCanvasScale();

        settingsPanel.InitParameterOptions(SettingType.Language.ToString(), languageDisplayNames, false);
        settingsPanel.InitParameterOptions(SettingType.Resolution.ToString(), resolutionStrings, false);

        InitDropDownPanels();
        UpdateSettingsPanel();
    }

    /// <summary>
    /// Turns a panel string into a typed value and routes it to the matching Set method. Enum names
    /// must match exactly or Enum.Parse throws, and numbers go through float.Parse with the current
    /// culture.
    /// </summary>
    public void OnValueChanged(SettingType type, string value)
    {
        switch (type)
        {
            case SettingType.Language:
                SetLanguage(value);
                break;
            case SettingType.Resolution:
                // "1920 x 1080" splits on 'x' into "1920 " and " 1080"; int.Parse accepts the
                // surrounding spaces, giving 1920 and 1080.
                var resolutionSizes = value.Split('x');
                SetResolution(int.Parse(resolutionSizes[0]), int.Parse(resolutionSizes[1]));
                break;
            case SettingType.ScreenMode:
                SetFullscreenMode((FullScreenMode)Enum.Parse(typeof(FullScreenMode), value));
                break;
            case SettingType.ZoomSensitivity:
                // Slider values are scaled by 100, so "0.5" becomes 50 before the Set method
                // clamps it.
                SetZoomSensitivity(float.Parse(value) * 100);
                break;
            case SettingType.MasterVolume:
                SetMasterVolume(float.Parse(value) * 100);
                break;
            case SettingType.MusicVolume:
                SetMusicVolume(float.Parse(value) * 100);
                break;
            case SettingType.AmbiantVolume:
                SetAmbiantVolume(float.Parse(value) * 100);
                break;
            case SettingType.UiVolume:
                SetUiVolume(float.Parse(value) * 100);
                break;
            case SettingType.PlaybackDevice:
                SetPlaybackDevice((PlaybackDevice)Enum.Parse(typeof(PlaybackDevice), value));
                break;
            case SettingType.Brightness:
                SetBrightness(float.Parse(value) * 100);
                break;
            case SettingType.TestimonyAutoPause:
                // Toggles arrive as ActiveMode names; any string other than "Enabled" means off.
                SetTestimonyAutoPause(value == ActiveMode.Enabled.ToString());
                break;
            case SettingType.Blood:
                SetBlood(value == ActiveMode.Enabled.ToString());
                break;
            case SettingType.GraphicsQuality:
                SetGraphicsQuality((Quality)Enum.Parse(typeof(Quality), value));
                break;
            case SettingType.vSyncEnabled:
                SetVSync(value == ActiveMode.Enabled.ToString());
                break;
            // SettingType values without a case are ignored.
            default:
                break;
        }
    }

    // Private calls
    private void SetLanguage(string target)
    {
        // target may be an ID or a display name: ID-to-name maps an ID and passes a name through,
        // name-to-ID does the reverse, so both "French" and "Français" end with currentLanguage
        // "French" and the panel showing "Français".
        var languageName = ConvertLanguageIDtoName(target);

        currentLanguage = ConvertLanguageNametoID(target);

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.Language.ToString(), languageName);
        }

        ApplyLanguage();
    }

    /// <summary>
    /// Unknown IDs come back unchanged, so a language missing from this table shows under its ID.
    /// </summary>
    private string ConvertLanguageIDtoName(string id)
    {
        switch (id)
        {
            case "English":
                return "English";
            case "French":
                return "Français";
            case "Chinese":
                return "中文";
            case "German":
                return "Deutsche";
            case "Russian":
                return "Pусский";
            case "Portuguese":
                return "Português";
            case "Japanese":
                return "日本語";
            case "Korean":
                return "한국어";
            default:
                return id;
        }
    }

    /// <summary>
    /// Inverse of ConvertLanguageIDtoName; a string matching no display name is returned as is,
    /// which lets IDs pass through.
    /// </summary>
    private string ConvertLanguageNametoID(string target)
    {
        switch (target)
        {
            case "English":
                return "English";
            case "Français":
                return "French";
            case "中文":
                return "Chinese";
            case "Deutsche":
                return "German";
            case "Pусский":
                return "Russian";
            case "Português":
                return "Portuguese";
            case "日本語":
                return "Japanese";
            case "한국어":
                return "Korean";
            default:
                return target;
        }
    }

    /// <summary>
    /// Fixed-size shortcut through SetResolution, so the panel updates and the screen settings
    /// apply at once.
    /// </summary>
    public void SetUHDResolution()
    {
        SetResolution(1920, 823);
    }

    public void Set1610Resolution()
    {
        SetResolution(1728, 1080);
    }

    /// <summary>
    /// Only width and height of the stored resolution change; the panel string uses the same " x "
    /// form as the dropdown entries.
    /// </summary>
    private void SetResolution(int width, int height)
    {
        resolution.width = width;
        resolution.height = height;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.Resolution.ToString(), resolution.width + " x " + resolution.height);
        }

        ApplyScreenSettings();
    }

    /// <summary>
    /// Mode and resolution are reapplied together, since Screen.SetResolution takes both in one
    /// call.
    /// </summary>
    private void SetFullscreenMode(FullScreenMode fullscreenMode)
    {
        this.fullscreenMode = fullscreenMode;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.ScreenMode.ToString(), fullscreenMode.ToString());
        }

        ApplyScreenSettings();
    }

    /// <summary>
    /// Clamped to 1 rather than 0, so the applied camera sensitivity never drops below 2 * 1 / 100
    /// = 0.02.
    /// </summary>
    private void SetZoomSensitivity(float zoomSensitivity)
    {
        this.zoomSensitivity = Mathf.Clamp(zoomSensitivity, 1, 100);


        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.ZoomSensitivity.ToString(), this.zoomSensitivity.ToString());
        }

        ApplyCameraSensitivity();
    }

    /// <summary>
    /// Volumes are stored clamped to 0 to 100; the Apply methods convert them to decibels for the
    /// mixer.
    /// </summary>
    private void SetMasterVolume(float masterVolume)
    {
        this.masterVolume = Mathf.Clamp(masterVolume, 0, 100);

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.MasterVolume.ToString(), this.masterVolume.ToString());
        }

        ApplyMasterVolume();
    }

    private void SetMusicVolume(float musicVolume)
    {
        this.musicVolume = Mathf.Clamp(musicVolume, 0, 100);

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.MusicVolume.ToString(), this.musicVolume.ToString());
        }

        ApplyMusicVolume();
    }

    private void SetAmbiantVolume(float ambiantVolume)
    {
        this.ambiantVolume = Mathf.Clamp(ambiantVolume, 0, 100);

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.AmbiantVolume.ToString(), this.ambiantVolume.ToString());
        }

        ApplyAmbiantVolume();
    }

    private void SetUiVolume(float uiVolume)
    {
        this.uiVolume = Mathf.Clamp(uiVolume, 0, 100);

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.UiVolume.ToString(), this.uiVolume.ToString());
        }

        ApplyUIVolume();
    }

    /// <summary>
    /// Playback device, brightness, blood and auto-pause are only stored and mirrored to the panel;
    /// nothing here applies them, they are read through GetCurrentSettings, the last two also
    /// through their public properties.
    /// </summary>
    private void SetPlaybackDevice(PlaybackDevice playbackDevice, bool updateUI = false)
    {
        this.playbackDevice = playbackDevice;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.PlaybackDevice.ToString(), playbackDevice.ToString());
        }
    }

    private void SetBrightness(float brightness)
    {
        this.brightness = Mathf.Clamp(brightness, 0, 100);

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.Brightness.ToString(), this.brightness.ToString());
        }
    }

    private void SetBlood(bool enableBlood)
    {
        this.enableBlood = enableBlood;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.Blood.ToString(), enableBlood ? ActiveMode.Enabled.ToString() : ActiveMode.Disabled.ToString());
        }
    }

    /// <summary>
    /// Public, so other code can switch it with a bool instead of an ActiveMode string through
    /// OnValueChanged.
    /// </summary>
    public void SetTestimonyAutoPause(bool enableTestimonyAutoPause)
    {
        this.enableTestimonyAutoPause = enableTestimonyAutoPause;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.TestimonyAutoPause.ToString(), enableTestimonyAutoPause ? ActiveMode.Enabled.ToString() : ActiveMode.Disabled.ToString());
        }
    }

    /// <summary>
    /// ApplyVSync runs after ApplyQualityLevel because switching a Unity quality level also applies
    /// that level's own vSync count, which would otherwise override the stored choice.
    /// </summary>
    private void SetGraphicsQuality(Quality graphicsQuality, bool updateUI = false)
    {
        this.graphicsQuality = graphicsQuality;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.GraphicsQuality.ToString(), graphicsQuality.ToString());
        }

        ApplyQualityLevel();
        ApplyVSync();
    }

    private void SetVSync(bool vSyncEnabled)
    {
        this.vSyncEnabled = vSyncEnabled;

        if (settingsPanel)
        {
            settingsPanel.UpdateParameter(SettingType.vSyncEnabled.ToString(), vSyncEnabled ? ActiveMode.Enabled.ToString() : ActiveMode.Disabled.ToString());
        }

        ApplyVSync();
    }

    private void InitDropDownPanels()
    {
        // These option lists go through the panel with the final flag true, unlike language and
        // resolution. ApplyLanguage rebuilds them after each language change, then shows the current
        // values again, since the rebuild leaves each on its first option.
        settingsPanel.InitParameterOptions(SettingType.ScreenMode.ToString(), new string[] { FullScreenMode.ExclusiveFullScreen.ToString(),
        FullScreenMode.FullScreenWindow.ToString(), FullScreenMode.MaximizedWindow.ToString(), FullScreenMode.Windowed.ToString()}, true);

        settingsPanel.InitParameterOptions(SettingType.PlaybackDevice.ToString(), new string[] { PlaybackDevice.Headphones.ToString(),
                PlaybackDevice.Speaker.ToString()}, true);

        settingsPanel.InitParameterOptions(SettingType.Blood.ToString(), new string[] { ActiveMode.Enabled.ToString(),
                ActiveMode.Disabled.ToString()}, true);

        settingsPanel.InitParameterOptions(SettingType.TestimonyAutoPause.ToString(), new string[] { ActiveMode.Enabled.ToString(),
                ActiveMode.Disabled.ToString()}, true);

        settingsPanel.InitParameterOptions(SettingType.GraphicsQuality.ToString(), new string[] { Quality.Low.ToString(),
                Quality.Medium.ToString(), Quality.High.ToString(), Quality.Ultra.ToString()}, true);

        settingsPanel.InitParameterOptions(SettingType.vSyncEnabled.ToString(), new string[] { ActiveMode.Enabled.ToString(),
                ActiveMode.Disabled.ToString()}, true);
    }

    /// <summary>
    /// Shows stored values in the same string forms the Set methods use; settingsPanel must be
    /// assigned, which both callers ensure.
    /// </summary>
    private void UpdateSettingsPanel()
    {
        // currentLanguage holds the ID, so it is mapped back to the display name the dropdown
        // lists.
        settingsPanel.UpdateParameter(SettingType.Language.ToString(), ConvertLanguageIDtoName(currentLanguage));
        settingsPanel.UpdateParameter(SettingType.Resolution.ToString(), resolution.width + " x " + resolution.height);
        settingsPanel.UpdateParameter(SettingType.ScreenMode.ToString(), fullscreenMode.ToString());
        settingsPanel.UpdateParameter(SettingType.ZoomSensitivity.ToString(), zoomSensitivity.ToString());
        settingsPanel.UpdateParameter(SettingType.MasterVolume.ToString(), masterVolume.ToString());
        settingsPanel.UpdateParameter(SettingType.MusicVolume.ToString(), musicVolume.ToString());
        settingsPanel.UpdateParameter(SettingType.AmbiantVolume.ToString(), ambiantVolume.ToString());
        settingsPanel.UpdateParameter(SettingType.UiVolume.ToString(), uiVolume.ToString());
        settingsPanel.UpdateParameter(SettingType.PlaybackDevice.ToString(), playbackDevice.ToString());
        settingsPanel.UpdateParameter(SettingType.Blood.ToString(), enableBlood? ActiveMode.Enabled.ToString() : ActiveMode.Disabled.ToString());
        settingsPanel.UpdateParameter(SettingType.TestimonyAutoPause.ToString(), enableTestimonyAutoPause ? ActiveMode.Enabled.ToString() : ActiveMode.Disabled.ToString());
        settingsPanel.UpdateParameter(SettingType.GraphicsQuality.ToString(), graphicsQuality.ToString());
        settingsPanel.UpdateParameter(SettingType.vSyncEnabled.ToString(), vSyncEnabled ? ActiveMode.Enabled.ToString() : ActiveMode.Disabled.ToString());
    }

    /// <summary>
    /// Applies a save field by field through the Set methods, so values are clamped and most take
    /// effect at once. Screen settings apply twice, in SetResolution and SetFullscreenMode, and
    /// SetGraphicsQuality runs ApplyVSync with the old value before SetVSync applies the saved one.
    /// </summary>
    public void OnLoadSettings(SavedGameData.Settings settings)
    {
        // ApplyLanguage rebuilds the dropdowns and refreshes the panel from fields still holding
        // earlier values, which the following calls then overwrite.
        SetLanguage(settings.currentLanguage);

        SetResolution(settings.resolutionWidth, settings.resolutionHeight);
        
        SetFullscreenMode(settings.fullscreenMode);

        SetZoomSensitivity(settings.zoomSensitivity);

        SetMasterVolume(settings.masterVolume);

        SetMusicVolume(settings.musicVolume);

        SetAmbiantVolume(settings.ambiantVolume);

        SetUiVolume(settings.uiVolume);

        SetPlaybackDevice(settings.playbackDevice);

        SetBrightness(settings.brightness);

        SetBlood(settings.enableBlood);

        SetTestimonyAutoPause(settings.enableTestimonyAutoPause);

        SetGraphicsQuality(settings.graphicsQuality);

        SetVSync(settings.enableVsync);
    }

    public void Save()
    {
        // Snapshots the current fields and hands them to the saveSettings callback from
        // Initialize.
        saveSettings(GetCurrentSettings());
    }

    /// <summary>
    /// Pushes stored values to the engine; ApplyQualityLevel precedes ApplyVSync so the chosen
    /// vSync survives the quality switch. Brightness, blood, playback device and auto-pause have no
    /// Apply step.
    /// </summary>
    private void Apply()
    {
        ApplyLanguage();
        ApplyCameraSensitivity();
        ApplyScreenSettings();
        ApplyMasterVolume();
        ApplyMusicVolume();
        ApplyUIVolume();
        ApplyAmbiantVolume();
        ApplyQualityLevel();
        ApplyVSync();
    }

    private void ApplyLanguage()
    {
        // Setting CurrentLanguage switches I2 Localization; lists are rebuilt only when a panel
        // exists, while onLanguageChange runs either way.
        LocalizationManager.CurrentLanguage = currentLanguage;

        if (settingsPanel != null)
        {
            InitDropDownPanels();
            UpdateSettingsPanel();
        }

        onLanguageChange.Invoke();
    }

    private void ApplyCameraSensitivity()
    {
        // Zoom 100 gives 2 * 100 / 100 = 2.
        ic.camSensitivity = (zoomSensitivityModifier*this.zoomSensitivity/100);
    }

    private void ApplyScreenSettings()
    {
        // A struct copy, so later edits to resolution leave it unchanged until the next call.
        appliedResolution = resolution;

        Screen.SetResolution(appliedResolution.width, appliedResolution.height, fullscreenMode, this.appliedResolution.refreshRate);

        ApplyCanvasScale();
    }

    private void ApplyCanvasScale()
    {
        // Without an applied resolution (settings not applied at start) there is no ratio to scale to.
        if (setCanvasWidthHeightFactor == null || appliedResolution.height == 0)
        {
            return;
        }

        // With (100 * 0.01f) equal to 1 this is floor(width * 100 / height); after
        // ApplyScreenSettings both fields hold the same size, so 1920 x 1080 gives 177 and 1728 x
        // 1080 gives 160.
        int screenAspectRatio = Mathf.FloorToInt(((resolution.width * 100) / (float)appliedResolution.height) * (100 * 0.01f));

        int limit = 177; //equivalent to 1.77
        // Ratios of 177 or more pass 1 to the canvas, narrower ones 0: 1920 x 1080 gets 1, 1728 x
        // 1080 gets 0.
        setCanvasWidthHeightFactor((screenAspectRatio >= limit) ? 1 : 0);
    }

    private void ApplyMasterVolume()
    {
        // Each volume maps from 0 to 100 to a 0 to 1 gain, then to decibels for the named mixer
        // parameter.
        mac.SetParameter("MasterVolume", LinearToDecibel(masterVolume/100));
    }

    private void ApplyMusicVolume()
    {
        mac.SetParameter("MusicVolume", LinearToDecibel(musicVolume/100));
    }

    private void ApplyAmbiantVolume()
    {
        mac.SetParameter("AmbiantVolume", LinearToDecibel(ambiantVolume/100));
    }

    private void ApplyUIVolume()
    {
        mac.SetParameter("UiVolume", LinearToDecibel(uiVolume/100));
    }

    private void ApplyQualityLevel()
    {
        // The Quality enum's integer value is the quality level index, so the enum order must
        // match the project's quality levels. The level is set only when it differs, with
        // expensive changes applied, but onQualityChange runs every time.
        if (QualitySettings.GetQualityLevel() != (int)this.graphicsQuality)
        {
            QualitySettings.SetQualityLevel((int)this.graphicsQuality, true);
        }

        onQualityChange();
    }

    private void ApplyVSync()
    {
        // Unity ignores targetFrameRate while vSyncCount is 1; with 0 the frame rate is capped at
        // the monitor's refresh rate.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;
        QualitySettings.vSyncCount = vSyncEnabled ? 1 : 0;
    }

    /// <summary>
    /// Converts a 0 to 1 gain to decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1 gives -20 dB. Log10
    /// of zero is negative infinity, so zero maps to -80 dB instead.
    /// </summary>
    private float LinearToDecibel(float linear)
    {
        float dB;

        if (linear != 0)
            dB = 20.0f * Mathf.Log10(linear);
        else
            dB = -80.0f;

        return dB;
    }

    public SavedGameData.Settings GetCurrentSettings()
    {
        // Values are already clamped, and currentLanguage is saved as the ID rather than the
        // display name.
        return new SavedGameData.Settings
        {
            currentLanguage = currentLanguage,
            resolutionHeight = resolution.height,
            resolutionWidth = resolution.width,
            fullscreenMode = fullscreenMode,
            zoomSensitivity = zoomSensitivity,
            masterVolume = masterVolume,
            musicVolume = musicVolume,
            ambiantVolume = ambiantVolume,
            uiVolume = uiVolume,
            playbackDevice = playbackDevice,
            brightness = brightness,
            enableBlood = enableBlood,
            enableTestimonyAutoPause = enableTestimonyAutoPause,
            graphicsQuality = graphicsQuality,
            enableVsync = vSyncEnabled
        };
    }

    public void Cancel()
    {
        // Only invokes loadSettings; edits from OnValueChanged were applied as they were made, so
        // whatever the callback loads decides what remains.
        loadSettings();
    }

    public void ResetToDefault()
    {
        // Saves defaults first, then reloads through the callback, then Apply pushes every field
        // to the engine once more.
        saveSettings(LoadDefaultSettings());
        loadSettings();
        Apply();
    }

    /// <summary>
    /// Builds a settings set without changing any field; the language is the device language when
    /// I2 knows it, otherwise default_language, and the resolution is the monitor's current one.
    /// </summary>
    public SavedGameData.Settings LoadDefaultSettings()
    {
        SavedGameData.Settings settings = new SavedGameData.Settings();

        var localLanguage = LocalizationManager.GetCurrentDeviceLanguage(false);

        if (LocalizationManager.GetAllLanguages().Contains(localLanguage))
        {
            settings.currentLanguage = localLanguage;
        }
        else
        {
            settings.currentLanguage = default_language;
        }

        settings.resolutionHeight = Screen.currentResolution.height;
        settings.resolutionWidth = Screen.currentResolution.width;
        settings.fullscreenMode = default_screenMode;
        settings.zoomSensitivity = default_zoomSensitivity;

        settings.masterVolume = default_masterVolume;
        settings.musicVolume = default_musicVolume;
        settings.ambiantVolume = default_ambiantVolume;
        settings.uiVolume = default_uiVolume;
        settings.playbackDevice = default_playbackDevice;
        settings.brightness = default_brightness;
        // ActiveMode defaults become true only for Enabled.
        settings.enableBlood = default_enableBlood == ActiveMode.Enabled? true : false;
        settings.enableTestimonyAutoPause = default_enableTestimonyAutoPause == ActiveMode.Enabled ? true : false;
        settings.enableVsync = defualt_vSync == ActiveMode.Enabled? true:false;
        settings.graphicsQuality = defualt_quality;

        return settings;
    }

    /// <summary>
    /// Drops widths under 1024 and any entry whose size equals the last kept one, so 1920x1080
    /// listed at 60 and 144 Hz in a row becomes one entry with the first one's refresh rate. Only
    /// neighbouring repeats are caught, since the comparison is with the last kept entry.
    /// </summary>
    private Resolution[] InitResolutions()
    {
        List<Resolution> filteredResolutions = new List<Resolution>();

        int lastWidth = 0;
        int lastHeight = 0;
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if (Screen.resolutions[i].width != lastWidth ||
                Screen.resolutions[i].height != lastHeight)
            {
                if (Screen.resolutions[i].width >= 1024)
                {
                    filteredResolutions.Add(Screen.resolutions[i]);
                    lastWidth = Screen.resolutions[i].width;
                    lastHeight = Screen.resolutions[i].height;
                }
            }
        }

        return filteredResolutions.ToArray();
    }
}
