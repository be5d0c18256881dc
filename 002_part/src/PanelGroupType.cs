/// <summary>
/// Groups a UI panel belongs to: system, HUD, editing, or world space.
/// </summary>
public enum PanelGroupType { System, HUD, Editing, WorldSpace }
