using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An actor's dialogue asset: its node assets, gathered into one graph keyed by the actor's id.
/// </summary>
public class ActorDialogueContainer : ScriptableObject
{
    [SerializeField]
    private List<StaticDialogueNode> nodes = new List<StaticDialogueNode>();

    public DialogueGraph dialogueGraph = new DialogueGraph();

    /// <summary>
    /// Rebuilds the graph from the node assets, so calling it again gives the same graph.
    /// </summary>
    public void Initialize(string actorId)
    {
        List<DialogueNode> data = new List<DialogueNode>();
        for (int i = 0; i < nodes.Count; i++)
        {
            data.Add(nodes[i].data);
        }

        dialogueGraph.Initialize(actorId, data);
    }

    public bool NodeWithIDExists(string id)
    {
        return dialogueGraph.GetNode(id) != null;
    }
}
