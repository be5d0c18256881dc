using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One piece of knowledge (evidence, character, daemon, ...): its description elements and its links
/// to other knowledge. Held by a KnowledgeDataContainer asset.
/// </summary>
[Serializable]
public class KnowledgeData
{
    public string id;
    public string name;
    public string longName;
    public KnowledgeType type;

    public Sprite icon;
    public Sprite detailedImage;
    public Sprite fullImage;

    public bool isNew;
    public bool isUpdated;

    public List<KnowledgeElement> elements = new List<KnowledgeElement>();
    public List<KnowledgeLink> links = new List<KnowledgeLink>();
}
