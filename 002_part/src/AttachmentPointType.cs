/// <summary>
/// Stored as an int (the attachment inspector's dropdown index).
/// </summary>
public enum AttachmentPointType { RightHand, LeftHand }
