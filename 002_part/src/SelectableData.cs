/// <summary>
/// What a selectable shows to the player: its name and the actions it offers.
/// </summary>
public class SelectableData
{
    public string id;
    public string termID;
    public string displayName;
    public ActionType actionMask;
    public bool alreadyUsed;
}
