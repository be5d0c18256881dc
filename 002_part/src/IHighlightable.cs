/// <summary>
/// Callbacks that turn an object's highlight on and off.
/// </summary>
public interface IHighlightable
{
    void OnHighlight();
    void OnUnhighlight();
}
