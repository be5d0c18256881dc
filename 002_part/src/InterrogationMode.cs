/// <summary>
/// State of an interrogation: inactive, testimony, contradiction, or accusation.
/// </summary>
public enum InterrogationMode { Inactive, Testimony, Contradiction, Accusation }
