/*
 * A dialogue node holds an ordered list of lines plus the knowledge, testimony, room and condition
 * data that go with it. Callers walk the lines with BranchStart, GetNextLine and GetLine, and
 * BranchFinished reports when the last line is current.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

[System.Serializable]
public class DialogueNode
{
    /// <summary>
    /// The $id argument titles each node's inspector foldout with that node's ID.
    /// </summary>
    [FoldoutGroup("$id", false)]
    public string id;
    [FoldoutGroup("$id")]
    public bool eventDialogue;
    [FoldoutGroup("$id")]
    public string targetActionGroupID;
    [FoldoutGroup("$id")]
    public string newNeutralPortraitID;
    [FoldoutGroup("$id")]
    public Sprite background;

    [FoldoutGroup("$id")]
    public List<DialogueLine> lines = new List<DialogueLine>();
    [FoldoutGroup("$id")]
    public List<KnowledgePair> knowledgeDataToAdd = new List<KnowledgePair>();
    [FoldoutGroup("$id")]
    public List<string> knowledgeLinkIDsToAdd = new List<string>();
    [FoldoutGroup("$id")]
    public List<TestimonyDataElement> testimonyToActivate = new List<TestimonyDataElement>();
    [FoldoutGroup("$id")]
    public List<TestimonyDataElement> witnessTestimonyToActivate = new List<TestimonyDataElement>();
    [FoldoutGroup("$id")]
    public List<string> additionalTargetActionGroupIDs = new List<string>();
    [FoldoutGroup("$id")]
    public List<string> sanctumRoomsToUnlock = new List<string>();

    [FoldoutGroup("$id")]
    public List<DialogueCondition> conditionalAlternateDialogues = new List<DialogueCondition>();

    /// <summary>
    /// Current line position, reset to 0 by BranchStart and advanced by GetNextLine.
    /// </summary>
    [HideInInspector]
    public int index;
    bool complete;

    public DialogueNode(string id)
    {
        this.id = id;
    }

    /// <summary>
    /// The new node's lists start empty, so CloneData appends the source's data into them.
    /// </summary>
    public DialogueNode(DialogueNode node)
    {
        id = node.id;
        CloneData(node);
    }

    public void CloneData(DialogueNode node)
    {
        // Lines are deep-copied through the DialogueLine copy constructor. The other lists copy
        // only references, so their elements stay shared with the source node.
        for (int i = 0; i < node.lines.Count; i++)
        {
            lines.Add(new DialogueLine(node.lines[i]));
        }
        complete = false;
        eventDialogue = node.eventDialogue;
        knowledgeDataToAdd.AddRange(node.knowledgeDataToAdd);
        knowledgeLinkIDsToAdd.AddRange(node.knowledgeLinkIDsToAdd);
        testimonyToActivate.AddRange(node.testimonyToActivate);
        witnessTestimonyToActivate.AddRange(node.witnessTestimonyToActivate);
        sanctumRoomsToUnlock.AddRange(node.sanctumRoomsToUnlock);
        conditionalAlternateDialogues.AddRange(node.conditionalAlternateDialogues);
    }

    public bool CheckNodeComplete()
    {
        return complete;
    }

    public void BranchStart()
    {
        index = 0;
    }

    /// <summary>
    /// True once the index reaches the last line. An empty node also counts as finished, because 0
    /// &gt;= -1.
    /// </summary>
    public bool BranchFinished()
    {
        return index >= lines.Count - 1;
    }

    public DialogueLine GetNextLine()
    {
        // The index stops at the last line, so extra calls keep returning it; with three lines the
        // index goes 1, 2, 2.
        if (index < lines.Count - 1)
        {
            index++;
        }
        return GetLine();
    }

    public DialogueLine GetLine()
    {
        // Returns null only when the node has no lines.
        if (index < lines.Count)
        {
            return lines[index];
        }
        return null;
    }
}
