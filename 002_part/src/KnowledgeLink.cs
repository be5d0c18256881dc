using System;

/// <summary>
/// A link from one piece of knowledge to another (linkTargetID), drawn with linkDisplayName once known.
/// </summary>
[Serializable]
public class KnowledgeLink
{
    public bool known;
    public string linkID;
    public string linkTargetID;
    public string linkPropertyID;
    public string linkDisplayName;

    public KnowledgeLink() { }

    public KnowledgeLink(KnowledgeLink link)
    {
        known = link.known;
        linkID = link.linkID;
        linkTargetID = link.linkTargetID;
        linkPropertyID = link.linkPropertyID;
        linkDisplayName = link.linkDisplayName;
    }
}
