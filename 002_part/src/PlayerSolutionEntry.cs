using System.Collections.Generic;

/// <summary>
/// One category of the player's accusation (opportunity, means or motive): a slot per part, holding
/// the id and the localisation term of what was rightly presented for it, empty until then.
/// </summary>
public class PlayerSolutionEntry
{
    public List<string> ids = new List<string>();
    public List<string> locIDs = new List<string>();
    /// <summary>
    /// The part being presented, set by the accusation panel.
    /// </summary>
    public int index;

    public PlayerSolutionEntry(int parts)
    {
        for (int i = 0; i < parts; i++)
        {
            ids.Add(string.Empty);
            locIDs.Add(string.Empty);
        }
    }

    public PlayerSolutionEntry(string[] ids, string[] locIDs)
    {
        this.ids.AddRange(ids);
        this.locIDs.AddRange(locIDs);
    }
}
