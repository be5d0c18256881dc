/// <summary>
/// The player's accusation of one suspect; the runtime form of SavedGameData.PlayerSolutionStruct.
/// </summary>
public class PlayerSolutionData
{
    public string suspectID;
    public PlayerSolutionEntry opportunity;
    public PlayerSolutionEntry means;
    public PlayerSolutionEntry motive;

    /// <summary>
    /// Stores the three entries as given, without null checks; ToStruct needs all three to be
    /// non-null.
    /// </summary>
    public PlayerSolutionData(string suspectID, PlayerSolutionEntry opportunity, PlayerSolutionEntry means, PlayerSolutionEntry motive)
    {
        this.suspectID = suspectID;
        this.opportunity = opportunity;
        this.means = means;
        this.motive = motive;
    }

    /// <summary>
    /// Pairs each saved id array with its loc array, for example data.means with data.meansLoc, to
    /// rebuild one entry.
    /// </summary>
    public PlayerSolutionData(SavedGameData.PlayerSolutionStruct data)
        : this(data.suspectID,
              new PlayerSolutionEntry(data.opportunity, data.opportunityLoc),
              new PlayerSolutionEntry(data.means, data.meansLoc),
              new PlayerSolutionEntry(data.motive, data.motiveLoc))
    {
    }

    /// <summary>
    /// Writes each entry's ids and locIDs back to the matching array fields, reversing the struct
    /// constructor; a null entry throws NullReferenceException.
    /// </summary>
    public SavedGameData.PlayerSolutionStruct ToStruct()
    {
        return new SavedGameData.PlayerSolutionStruct
        {
            suspectID = suspectID,
            opportunity = opportunity.ids.ToArray(),
            opportunityLoc = opportunity.locIDs.ToArray(),
            means = means.ids.ToArray(),
            meansLoc = means.locIDs.ToArray(),
            motive = motive.ids.ToArray(),
            motiveLoc = motive.locIDs.ToArray()
        };
    }
}
