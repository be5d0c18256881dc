/*
 * Extends BaseActor for characters that stand still. After the base setup, it disables its
 * NavMeshAgent and enables its NavMeshObstacle, so it stays in place and blocks other agents'
 * paths. It also resolves an optional intro dialogue node, highlights on hover, and reports
 * selection data and dialogue IDs to the interaction code.
 */
using UnityEngine;
using UnityEngine.AI;
using cakeslice;
using System.Collections.Generic;
using I2.Loc;

public class NonPlayerActor : BaseActor, ISelectable
{
    protected bool isSelected;

    /// <summary>
    /// The actions offered when selected; the default is getting testimony.
    /// </summary>
    [SerializeField, EnumAttr(typeof(ActionType))] protected ActionType actionMask = ActionType.GetTestimony;

    protected NavMeshObstacle obstacle;
    [SerializeField] protected string greetingsDialogueID;
    protected string introDialogueID; 
    [HideInInspector] public  bool introDialogueCompleted;

    [SerializeField] protected List<KnowledgeDataContainer> knowledgeDataContainers;

    public Vector3 interactionOffset;
    protected List<KnowledgeData> knowledgeList;

    public bool SelectionAvailable { get; protected set; }

    /// <summary>
    /// Initializes the non-player actor
    /// </summary>
    public override void Initialize(LevelController lc, PlayerController pc, UIManager um, KnowledgeController kc,
                                    DialogueController dc, InterrogationController ic, SettingsController sc)
    {
        base.Initialize(lc, pc, um, kc, dc, ic, sc);

        SelectionAvailable = true;

        if (obstacle == null)
        {
            obstacle = GetComponent<NavMeshObstacle>();
        }

        if (agent)
        {
            // With the agent disabled, BaseActor.Update skips locomotion and OnArrival sends no
            // destination.
            agent.enabled = false;
        }
        if (obstacle)
        {
            obstacle.enabled = true;
        }

        if (dialogueContainer)
        {
            dialogueContainer.Initialize(name);
            // For an actor named Guard, the node looked up is Guard_Intro. If the container lacks
            // that node, introDialogueID becomes empty.
            introDialogueID = name + "_Intro";
            if (!dialogueContainer.NodeWithIDExists(introDialogueID))
            {
                introDialogueID = "";
            }
        }
    }

    public void OnSelect(InteractionType type)
    {
    }

    public void OnRelease()
    {
    }

    public void OnHoverEnter()
    {
        isSelected = true;
        OnHighlight();
    }

    public void OnHoverExit()
    {
        isSelected = false;
        OnUnhighlight();
    }

    /// <summary>
    /// Returns the greetings ID, while GetIntroDialogue returns introDialogueID.
    /// </summary>
    public string GetIntroDialogueId()
    {
        return greetingsDialogueID;
    }

    /// <summary>
    /// Without a knowledge container, termID and displayName are empty. Otherwise termID is the
    /// long-name localization term under the current level.
    /// </summary>
    public SelectableData GetSelectableData()
    {
        return new SelectableData
        {
            id = name,
            termID = actorKnowledgeDataContainer ? GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_LONG_" + actorKnowledgeDataContainer.data.id : string.Empty,
            displayName = actorKnowledgeDataContainer ? actorKnowledgeDataContainer.data.name : string.Empty,
            actionMask = actionMask
        };
    }

    public List<KnowledgeData> GetKnowledgeData()
    {
        // Returns the stored list itself, not a copy.
        return knowledgeList;
    }

    public virtual string GetIntroDialogue()
    {
        return introDialogueID;
    }

    public string GetGreetingDialogue()
    {
        return greetingsDialogueID;
    }

    // debug
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Draws the interaction point as a 0.2-unit sphere. The offset is added along world axes
        // and is not rotated with the actor.
        Gizmos.DrawWireSphere(interactionOffset + transform.position, 0.2f);
    }
}
