/*
 * Starts the configured dialogue through the DialogueController passed to Initialize when
 * something enters this trigger, and does nothing on exit.
 */
using UnityEngine;

public class LevelEventTrigger : MonoBehaviour, IEnterable
{
    protected DialogueController dialogueController;

    [SerializeField]
    protected string actorID;
    [SerializeField]
    protected string dialogueID;

    public void Initialize(DialogueController dc)
    {
        dialogueController = dc;
    }
    
    public void OnEnter(GameObject target)
    {
        // Initialize must have been called first, because dialogueController is used without a
        // null check.
        dialogueController.StartDialogue(actorID, dialogueID, null, null, false);
    }

    public void OnExit(GameObject target)
    {
    }
}
