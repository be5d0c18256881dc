namespace ValteVex
{
    /// <summary>
    /// Placeholder: ActorScheduleController and TimelineController import ValteVex but use nothing from it.
    /// </summary>
    internal static class ValteVexNamespace { }
}
