/// <summary>
/// A world or UI object the player can hover, select and release.
/// </summary>
public interface ISelectable
{
    void OnHoverEnter();
    void OnHoverExit();
    void OnSelect(InteractionType type);
    void OnRelease();
    SelectableData GetSelectableData();
}
