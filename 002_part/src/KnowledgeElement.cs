using System;

/// <summary>
/// One description entry of a KnowledgeData, shown once known.
/// </summary>
[Serializable]
public class KnowledgeElement
{
    public string id;
    public string description;
    public bool isKnown;
}
