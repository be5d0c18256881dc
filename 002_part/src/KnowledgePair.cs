using System;

/// <summary>
/// A knowledge id and one of its element ids, added by a dialogue node.
/// </summary>
[Serializable]
public class KnowledgePair
{
    public string knowledgeID;
    public string elementID;
}
