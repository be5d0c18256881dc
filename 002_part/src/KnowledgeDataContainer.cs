/// <summary>
/// Subclass of StaticDataObject for KnowledgeData that adds no members of its own.
/// </summary>
public class KnowledgeDataContainer : StaticDataObject<KnowledgeData> { }
