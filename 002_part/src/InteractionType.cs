/// <summary>
/// Which interaction is meant: primary or secondary.
/// </summary>
public enum InteractionType { Primary, Secondary }
