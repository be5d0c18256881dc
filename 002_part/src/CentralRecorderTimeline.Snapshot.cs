public partial class CentralRecorderTimeline
{
    /// <summary>
    /// Empty snapshot type nested in CentralRecorderTimeline, holding no fields.
    /// </summary>
    public struct Snapshot { }
}
