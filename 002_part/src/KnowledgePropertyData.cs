using System;

/// <summary>
/// Describes a link property, looked up by id (KnowledgeController.GetKnowledgeProperty).
/// </summary>
[Serializable]
public class KnowledgePropertyData
{
    public string id;
}
