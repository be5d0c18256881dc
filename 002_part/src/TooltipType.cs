/// <summary>
/// Tooltip kinds: knowledge, action group, or generic.
/// </summary>
public enum TooltipType { Knowledge, ActionGroup, Generic }
