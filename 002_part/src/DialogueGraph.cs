/*
 * Holds a dialogue graph's nodes in a list and in an ID-keyed dictionary built by Initialize,
 * which GetNode uses for lookups.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DialogueGraph 
{
    public string id;
    public List<DialogueNode> nodes;

    public Dictionary<string, DialogueNode> nodeDict;

    public int index;

    public void Initialize(string id, List<DialogueNode> nodes)
    {
        this.id = id;
        this.nodes = new List<DialogueNode>();
        this.nodes.AddRange(nodes);
        nodeDict = new Dictionary<string, DialogueNode>();
        for (int i = 0; i < this.nodes.Count; i++)
        {
            // Dictionary.Add throws if two nodes share an ID.
            nodeDict.Add(nodes[i].id, nodes[i]);

            for (int j = 0; j < nodes[i].knowledgeDataToAdd.Count; j++)
            {
                // Knowledge pairs with no element ID take the graph's ID. This changes the node
                // objects themselves, not copies of them.
                if (string.IsNullOrEmpty(nodes[i].knowledgeDataToAdd[j].elementID))
                {
                    nodes[i].knowledgeDataToAdd[j].elementID = id;
                }
            }
        }
    }

    public DialogueNode GetNode(string id)
    {
        DialogueNode result = null;
        // A null, empty or unknown ID all return null.
        if (!string.IsNullOrEmpty(id))
        {
            nodeDict.TryGetValue(id, out result);
        }

        return result;
    }
}
