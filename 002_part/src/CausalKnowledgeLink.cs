/*
 * Knowledge link with an applyToSubject flag, which its copy constructor carries over.
 */
using System;

[Serializable]
public class CausalKnowledgeLink : KnowledgeLink
{
    public bool applyToSubject;

    public CausalKnowledgeLink(CausalKnowledgeLink link) : base(link)
    {
        applyToSubject = link.applyToSubject;
    }
}
