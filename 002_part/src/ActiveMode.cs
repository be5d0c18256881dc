/// <summary>
/// On/off choice of a setting; ToString() gives the dropdown option strings.
/// </summary>
public enum ActiveMode { Enabled, Disabled }
