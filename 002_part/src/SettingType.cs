/// <summary>
/// The settings the settings panel edits; ToString() of each value is the panel's parameter key.
/// </summary>
public enum SettingType
{
    Language,
    Resolution,
    ScreenMode,
    ZoomSensitivity,
    MasterVolume,
    MusicVolume,
    AmbiantVolume,
    UiVolume,
    PlaybackDevice,
    Brightness,
    TestimonyAutoPause,
    Blood,
    GraphicsQuality,
    vSyncEnabled
}
