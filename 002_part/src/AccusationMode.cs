/// <summary>
/// Modes of an accusation: suspect, opportunity, means, motive, or finished.
/// </summary>
public enum AccusationMode { Suspect, Opportunity, Means, Motive, Finished }
