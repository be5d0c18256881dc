/// <summary>
/// Examines an object and reports whether it has already been examined.
/// </summary>
public interface IExaminable
{
    void OnExamine();
    bool IsExamined();
}
