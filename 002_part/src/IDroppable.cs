/// <summary>
/// Lets an object react to a drop through one argument-less callback.
/// </summary>
public interface IDroppable
{
    void OnDrop();
}
