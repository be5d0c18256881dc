/// <summary>
/// A panel is either hidden or visible.
/// </summary>
public enum PanelVisibility { Hidden, Visible }
