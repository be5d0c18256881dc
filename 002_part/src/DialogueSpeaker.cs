/// <summary>
/// Which side a dialogue speaker is on: left or right.
/// </summary>
public enum DialogueSpeaker { Left, Right }
