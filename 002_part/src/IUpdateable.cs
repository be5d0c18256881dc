/// <summary>
/// A UI element that can be flagged as updated (new content).
/// </summary>
public interface IUpdateable
{
    string ID { get; }
    bool IsUpdated { get; set; }
    bool Interactable { get; }
}
