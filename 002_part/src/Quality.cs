/// <summary>
/// Graphics quality; the int value is the QualitySettings level.
/// </summary>
public enum Quality { Potato, Low, Medium, High, Ultra }
