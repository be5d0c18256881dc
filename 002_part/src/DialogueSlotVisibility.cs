/// <summary>
/// How visible a dialogue slot is: full, half, or nearly invisible.
/// </summary>
public enum DialogueSlotVisibility { FullyVisible, HalfVisible, NearlyInvisible }
