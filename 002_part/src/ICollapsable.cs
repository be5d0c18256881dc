/// <summary>
/// Callbacks run when an object is collapsed or expanded.
/// </summary>
public interface ICollapsable
{
    void OnCollapse();
    void OnExpand();
}
