/// <summary>
/// The actions a selectable offers (SelectableData.actionMask).
/// </summary>
[System.Flags]
public enum ActionType
{
    GetTestimony = 1,
    Use = 2,
    Open = 4,
    Locked = 8,
    Examine = 16
}
