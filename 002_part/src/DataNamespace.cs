namespace Data
{
    /// <summary>
    /// Placeholder: UI_InvestigationPanel imports the namespace Data but uses nothing from it.
    /// </summary>
    internal static class DataNamespace { }
}
