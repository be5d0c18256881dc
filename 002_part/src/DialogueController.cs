/*
 * Runs conversations. Initialize loads the level's dialogue graphs into a dictionary, and
 * StartDialogue or the EnqueueDialogue overloads resolve a node, swapping in a conditional
 * alternate when one applies, and push its lines onto a queue. On each frame while DialogueActive
 * is set, Update shows the next line once the current line's transition is satisfied (immediately,
 * after a timer, or on a click), and fires its audio, screen shake and knowledge additions. Once
 * the queue is empty and the last line has passed, the chained postDialogueAction runs once,
 * followed by an autosave. Initialize must run first because it creates the queue and fetches the
 * panels.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DialogueController : MonoBehaviour
{
    /// <summary>
    /// Update does nothing while this is false, so queued lines wait until it is set again.
    /// </summary>
    public bool DialogueActive { get; set; }
    /// <summary>
    /// While false, EnqueueDialogue(node) drops nodes without any message. Initialize sets it back
    /// to true.
    /// </summary>
    public bool AllowDialogueQueue { get; set; }
    public bool IsEventDialogue { get; protected set; }
    /// <summary>
    /// Counts only the lines still waiting. A line already on screen and awaiting its transition is
    /// not included.
    /// </summary>
    public bool DialogueCleared => dialogueQueue.Count == 0;
    public bool isEndingDialogue { get; protected set; }

    /// <summary>
    /// The key is DialogueGraph.id. A graph is found only when its id equals the actorID or actor
    /// name that callers pass in.
    /// </summary>
    public Dictionary<string, DialogueGraph> dialogues = new Dictionary<string, DialogueGraph>();
    public Queue<DialogueLine> dialogueQueue;

    private PlayerController playerController;
    private InputController inputController;
    private LevelController levelController;
    private KnowledgeController knowledgeController;
    private CameraMovementController cmc;
    private InterrogationController interrogationController;

    private UI_DialoguePanel dp;
    private UI_KnowledgeDescriptionPanel kdp;
    private UI_DaemonologiePanel daemonolgiePanel;
    private BasePanel investigationCoverPanel;

    private PlayerActor playerActor;
    public NonPlayerActor dialogueActor;
    /// <summary>
    /// The line now on screen. A null value lets the next Update dequeue at once.
    /// </summary>
    DialogueLine curDialogueLine;

    /// <summary>
    /// Adds up Time.deltaTime for AfterDelay lines and goes back to zero only when a delay
    /// completes.
    /// </summary>
    private float dialogueTransitionDelayTimer;
    private bool dialogueTransitionInputReceived;
    private bool dialogueSkipActive;

    /// <summary>
    /// Fires once as the final queued line appears, then is cleared. postDialogueAction, by
    /// contrast, runs only after that line has passed.
    /// </summary>
    public UnityAction lastDialogueLineAction;
    /// <summary>
    /// A multicast delegate that runs once after the queue is empty, then is cleared. StartDialogue
    /// replaces it, and other methods add to it with +=.
    /// </summary>
    public UnityAction postDialogueAction;

    private UnityAction uiScreenShakeAction;
    private Coroutine hideCoroutine;
    private TutorialController ttc;

    public bool lockDialogueForTutorialText = false;
    private UnityAction autoSave;

    public void Initialize(GameManager gm, UIManager um, LevelController lc)
    {
        autoSave = gm.AutoSave;
        levelController = lc;
        knowledgeController = gm.knowledgeController;
        interrogationController = gm.interrogationController;
        playerController = gm.playerController;
        cmc = lc.GetCamera().GetComponent<CameraMovementController>();
        inputController = gm.inputController;
        ttc = gm.tutorialController;

        if (um.uiScreenShake != null)
        {
            uiScreenShakeAction = um.uiScreenShake.OnScreenShakeStart;
        }

        dialogueActor = null;

        // Clear runs before dialogueQueue is created below. On the first call the queue is still
        // null, so only the actor is cleared.
        IsEventDialogue = DialogueActive = isEndingDialogue = dialogueSkipActive = dialogueTransitionInputReceived = false;
        Clear();
        dialogues.Clear();
        postDialogueAction = null;

        List<DialogueGraph> allDialogues = lc.GetAllDialogues();

        // If two graphs share an id, the first one is kept and later ones are skipped without a
        // warning.
        for (int i = 0; i < allDialogues.Count; i++)
        {
            if (!dialogues.ContainsKey(allDialogues[i].id))
            {
                dialogues.Add(allDialogues[i].id, allDialogues[i]);
            }
        }

        // Panels are fetched by string key and cast with as, so a wrong key or a wrong type leaves
        // the field null.
        dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        kdp = um.GetPanel(PanelGroupType.HUD, "knowledgeDescription") as UI_KnowledgeDescriptionPanel;
        investigationCoverPanel = um.GetPanel(PanelGroupType.HUD, "investigationCover");
        daemonolgiePanel = um.GetPanel(PanelGroupType.HUD, "daemonologie") as UI_DaemonologiePanel;

        playerActor = gm.playerController.playerActor;

        dialogueQueue = new Queue<DialogueLine>();
        AllowDialogueQueue = true;
    }

    /// <summary>
    /// Returns the node named keyword, or the first conditional alternate whose condition holds and
    /// whose target node exists. Alternates are checked in list order, and a met condition that
    /// points at a missing node falls through to the next alternate. For example, the list
    /// [KnowledgeFound X (not found), Always → B] returns B. Returns null when the actor has no
    /// graph or the keyword is missing.
    /// </summary>
    public DialogueNode GetDialogue(string actorID, string keyword)
    {
        if (!dialogues.ContainsKey(actorID))
        {
            Debug.LogError("DialogueController: Couldn't find actorID - " + actorID);

            return null;
        }

        DialogueNode node = dialogues[actorID].GetNode(keyword);

        if (node != null)
        {
            DialogueNode newAltNode = null;
            bool conditionMet = false;

            for (int i = 0; i < node.conditionalAlternateDialogues.Count; i++)
            {
                conditionMet = false;

                // Any condition type not handled here leaves conditionMet false, so that alternate
                // is skipped.
                switch (node.conditionalAlternateDialogues[i].type)
                {
                    case DialogueConditionType.ContradictionTriggered:
                        {
                            conditionMet = interrogationController.ContradictionsTriggered.Contains(node.conditionalAlternateDialogues[i].conditionID);
                        }
                        break;
                    case DialogueConditionType.KnowledgeFound:
                        {
                            conditionMet = knowledgeController.IsKnowledgeDiscovered(node.conditionalAlternateDialogues[i].conditionID);
                        }
                        break;
                    case DialogueConditionType.Always:
                        {
                            conditionMet = true;
                        }
                        break;
                }

                if (conditionMet)
                {
                    newAltNode = dialogues[actorID].GetNode(node.conditionalAlternateDialogues[i].dialogueID);

                    if (newAltNode != null)
                    {
                        Debug.Log("Alt node found! Using " + newAltNode.id);

                        return newAltNode;
                    }
                    else
                    {
                        Debug.Log("No alt node found. Using default");
                    }
                }
            }
        }

        return node;
    }

    public DialogueNode GetDialogueFromCurrentActor(string dialogueID)
    {
        if (dialogueActor == null) return null;

        return GetDialogue(dialogueActor.name, dialogueID);
    }

    /// <summary>
    /// Resolves the actor from the level, empties the queue and replaces postDialogueAction, so any
    /// action set earlier is discarded. For a RecordableActor, the after-action shows testimony
    /// (paused or not) and marks the intro as done. For other actors it hides the dialogue.
    /// </summary>
    public void StartDialogue(string actorID, string nodeID = "", string knowledgeID = "", UnityAction postAction = null, bool testimonyPaused = false)
    {
        dialogueActor = levelController.GetActor(actorID) as NonPlayerActor;

        if (dialogueActor == null)
        {
            Debug.Log("DialogueController: " + nodeID + " exiting early because no actor found!");
            return;
        }

        ClearDialogueQueue();
        dialogueTransitionInputReceived = false;
        dialogueSkipActive = false;
        IsEventDialogue = false;
        System.Type nonPlayerActortype = dialogueActor.GetType();
        // True only when the actor's exact type is RecordableActor (subclasses fail because
        // GetType is compared) and its intro has been completed. When true, no intro node is
        // picked, and further down the after-action runs at once.
        bool useIntroDialogue = dialogueActor.introDialogueCompleted && nonPlayerActortype == typeof(RecordableActor);
        // The outro node cancels that shortcut, so it plays even after the intro has been
        // completed.
        if(nodeID == Constants.EVENT_NODE_OUTRO_ID)
        {
            useIntroDialogue = false;
        }
        if (!useIntroDialogue && string.IsNullOrEmpty(nodeID))
        {
            nodeID = dialogueActor.GetIntroDialogue();
        }

        // Portraits are set up only when no conversation is active yet. A start during an active
        // conversation keeps the current ones.
        if(!DialogueActive)
        {
            DialogueActive = true;
            dp.UpdatePortraitsForTestimony(dialogueActor);
        }

        if (DialogueActive && !string.IsNullOrEmpty(nodeID))
        {
            dp.Show(dialogueActor);
        }

        if (nonPlayerActortype == typeof(RecordableActor))
        {
            interrogationController.AssignActor(dialogueActor as RecordableActor);
            interrogationController.ResetMode();
            if (testimonyPaused)
            {
                postDialogueAction = interrogationController.ShowTestimonyPaused;
            }
            else
            {
                postDialogueAction = interrogationController.ShowTestimony;
            }

            postDialogueAction += IntroDialogueCompleted;
        }
        else
        {
            postDialogueAction = HideDialogue;
        }

        if (postAction != null)
        {
            postDialogueAction += postAction;
        }

        // World clicks stay blocked until HideDialogueAfterDelay turns them back on.
        inputController.allowWorldSpaceInteraction = false;

        if (!string.IsNullOrEmpty(nodeID))
        {
            EnqueueDialogue(actorID, nodeID, knowledgeID);

            playerActor.OnShowDialogue();
            
            if (actorID == Constants.EVENT_ACTOR_ID)
            {
                investigationCoverPanel.Show();
            }
            daemonolgiePanel.Hide();
        }

        // Shortcut path: when the intro has been completed and the actorID is not the excluded
        // one, postDialogueAction runs now and is cleared, so the queue drain in
        // ProcessDialogueQueue won't run it a second time.
        if (useIntroDialogue && postDialogueAction != null && nonPlayerActortype == typeof(RecordableActor) && actorID != "Vergil")
        {
            // The cover is hidden only when nothing was enqueued above.
            if (dialogueQueue.Count == 0)
            {
                investigationCoverPanel.Hide();
            }

            postDialogueAction();
            postDialogueAction = null;
        }
    }
    private void IntroDialogueCompleted()
    {
        // Unity's object test, so a destroyed actor is skipped as well as a null one.
        if (dialogueActor)
        {
            dialogueActor.introDialogueCompleted = true;
        }
    }

    /// <summary>
    /// Closes the panel and clears DialogueActive at once, then passes the rest to a coroutine. A
    /// hide coroutine that is still running is stopped first, so only one restores state.
    /// </summary>
    public void HideDialogue()
    {
        IntroDialogueCompleted();

        dp.Hide();
        DialogueActive = false;

        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        hideCoroutine = StartCoroutine(HideDialogueAfterDelay());
    }

    /// <summary>
    /// Waits frame by frame while testimony is still ending, then restores the player, camera
    /// tracking and world input, autosaves, and activates the next tutorial module. The knowledge
    /// description panel stays open only while EvidenceFound_Complete is the active module.
    /// </summary>
    private IEnumerator HideDialogueAfterDelay()
    {
        if (kdp && !ttc.IsActiveModule(TutorialModule.EvidenceFound_Complete)) { kdp.Hide(); }

        isEndingDialogue = true;
        while (interrogationController.IsEndingTestimony)
        {
            yield return null;
        }

        playerActor.OnHideDialogue();
        if (levelController.autoExorcismActor == null)
        {
            investigationCoverPanel.Hide();
        }
        cmc.TrackPlayer();
        inputController.allowWorldSpaceInteraction = true;

        isEndingDialogue = false;

        autoSave();

        // Tutorial_Complete needs all three modules. Otherwise InvestigationGuidance is activated
        // again each time the dialogue hides.
        if (ttc.HasCompleted(TutorialModule.Accusation_Complete) &&
            ttc.HasCompleted(TutorialModule.Physicality_FinalPresent) &&
            ttc.HasCompleted(TutorialModule.Specificity_FinalPresent))
        {
            ttc.Activate(TutorialModule.Tutorial_Complete);
        }
        else
        {
            ttc.Activate(TutorialModule.InvestigationGuidance);
        }
    }

    /// <summary>
    /// Uses the current actor's name as the graph key, so dialogueActor must not be null.
    /// </summary>
    public void EnqueueDialogueForCurrentActor(string nodeID, string knowledgeID = "")
    {
        EnqueueDialogue(dialogueActor.name, nodeID, knowledgeID);
    }

    public void EnqueueDialogue(string actorID, string nodeID = "", string knowledgeID = "")
    {
        DialogueNode node = GetDialogue(actorID, nodeID);

        if(node != null)
        {
            EnqueueDialogue(node, knowledgeID);
        }
    }

    public void Clear()
    {
        dialogueActor = null;
        ClearDialogueQueue();
    }

    /// <summary>
    /// Sets DialogueActive directly, so the portrait and panel setup in StartDialogue do not run.
    /// Adding a null extra action leaves just the first action.
    /// </summary>
    public void EnqueueDialogueForExorcism(DialogueNode node, UnityAction endDialogueAction, string knowledgeID = "", UnityAction endDialogueActionExtra = null)
    {
        DialogueActive = true;

        postDialogueAction = endDialogueAction;
        postDialogueAction += endDialogueActionExtra;

        EnqueueDialogue(node, knowledgeID);
    }

    public void EnqueueDialogue(DialogueNode node, string knowledgeID = "")
    {
        if (!AllowDialogueQueue) return;

        if (node == null)
        {
            IsEventDialogue = false;

            Debug.LogError("Dialogue Controller: Could not enqueue dialogue node. Node is null!");
            return;
        }

        if (!string.IsNullOrEmpty(node.newNeutralPortraitID))
        {
            // The portrait change waits for the end of the conversation. The lambda reads
            // dialogueActor when it runs, not when it is added.
            postDialogueAction += () => { dialogueActor.neutralPortraitID = node.newNeutralPortraitID; };
        }

        dp.AssignBackground(node.background);

        // Each enqueued node overwrites this flag, so the last node decides its value.
        IsEventDialogue = node.eventDialogue;

        for (int i = 0; i < node.lines.Count; i++)
        {
            node.lines[i].knowledgeID = knowledgeID;
            node.lines[i].termID = GameManager.CurrentLevelName + "/DIALOGUE_" + node.id + "_" + i;

            dialogueQueue.Enqueue(node.lines[i]);
        }

        // The node's knowledge is added as soon as the node is enqueued, before any of its lines
        // are shown.
        knowledgeController.AddKnowledgeList(node.knowledgeDataToAdd,node.knowledgeLinkIDsToAdd);
        dp.UpdateUIState();
    }

    public void SkipDialogue()
    {
        dialogueSkipActive = true;
    }

    public void ClearDialogueQueue()
    {
        if (dialogueQueue != null)
        {
            dialogueQueue.Clear();
        }
        
        curDialogueLine = null;
    }

    /// <summary>
    /// Advances at most one line per call. If a line is waiting, it is shown. If none is waiting,
    /// postDialogueAction runs once and is cleared, followed by an autosave. The tutorial lock or
    /// an unmet transition returns before any state changes.
    /// </summary>
    void ProcessDialogueQueue()
    {
        if (lockDialogueForTutorialText) { return; }
        if (!CheckForDialogueTransition()) return;

        // Clearing this before dequeuing means that, once the queue is empty, the next call passes
        // the transition check at once and reaches the drain branch.
        curDialogueLine = null;

        if (dialogueQueue.Count > 0)
        {
            curDialogueLine = dialogueQueue.Dequeue();

            if (!string.IsNullOrEmpty(curDialogueLine.knowledgeToAdd))
            {
                knowledgeController.AddKnowledgeList(new List<string>() { curDialogueLine.knowledgeToAdd }, null);
            }

            bool useTimedUpdate = true;

            // During testimony, a line is timed only if it waits for input and has more lines
            // after it.
            if (interrogationController.TestimonyActive)
            {
                useTimedUpdate = curDialogueLine.transitionType == EventTransitionType.WaitForInput && dialogueQueue.Count > 0;
            }

            if (curDialogueLine.useScreenShake && uiScreenShakeAction != null)
            {
                uiScreenShakeAction();
            }

            if (curDialogueLine.audioEventID != string.Empty)
            {
                MasterAudio.FireCustomEvent(curDialogueLine.audioEventID, transform,true);
            }

            // A fixed voice-over ID takes priority. A dynamic line builds the ID from knowledgeID,
            // so "K1" plays "EN_General_Daemon_Exorcism_K1_0". Otherwise any voice-over that is
            // playing is stopped.
            if (GameManager.PlayVoiceOvers)
            {
                if (curDialogueLine.voiceOverID != string.Empty)
                {
                    AudioController.PlayVO(curDialogueLine.voiceOverID);
                }
                else if (curDialogueLine.dynamicVoiceOver)
                {
                    AudioController.PlayVO("EN_General_Daemon_Exorcism_" + curDialogueLine.knowledgeID + "_0");
                }
                else
                {
                    AudioController.StopVO();
                }
            }

            // The last argument is true only for a line that waits for input and has something
            // after it: another line or a pending after-action.
            dp.UpdateText(curDialogueLine, useTimedUpdate, false, curDialogueLine.transitionType == EventTransitionType.WaitForInput &&
                (dialogueQueue.Count > 0 || postDialogueAction != null));

            // Runs as the final line appears: lastDialogueLineAction fires once, and the UI is
            // refreshed.
            if (dialogueQueue.Count == 0)
            {
                if (lastDialogueLineAction != null)
                {
                    lastDialogueLineAction();
                    lastDialogueLineAction = null;
                    dp.UpdateUIState();
                }

                if (postDialogueAction == null)
                {
                    dp.UpdateUIState();
                }
            }
        }
        else
        {
            // An empty queue ends any skip, so the next conversation does not start out skipping.
            dialogueSkipActive = false;

            if (postDialogueAction != null)
            {
                // The cover stays up while an auto-exorcism actor is set.
                if (dialogueQueue.Count == 0 && levelController.autoExorcismActor == null)
                {
                    investigationCoverPanel.Hide();
                }

                postDialogueAction();
                postDialogueAction = null;

                autoSave();
            }
        }

        // Reached only after a transition passes, so one click advances exactly one line.
        dialogueTransitionInputReceived = false;
    }

    public void OnLanguageChange()
    {
        if (dp)
        {
            dp.OnLanguageChange();
        }
    }

    /// <summary>
    /// Decides whether the shown line may be replaced. No line or an active skip passes at once.
    /// Otherwise the line's transition type picks an immediate pass, the timer or the click flag,
    /// and any other type passes.
    /// </summary>
    private bool CheckForDialogueTransition()
    {
        if (curDialogueLine == null) return true;

        if (dialogueSkipActive) return true;

        switch (curDialogueLine.transitionType)
        {
            case EventTransitionType.Immediate:
                return true;
            case EventTransitionType.AfterDelay:
                return ProcessDialogueDelayTimer();
            case EventTransitionType.WaitForInput:
                return ProcessTransitionInputReceived();
        }

        return true;
    }

    private bool ProcessTransitionInputReceived()
    {
        if (dialogueTransitionInputReceived)
        {
            MasterAudio.FireCustomEvent("DialoguePanel_Click",this.transform,true);
        }

        return dialogueTransitionInputReceived;
    }

    /// <summary>
    /// With delayDuration 1.5 at 60 fps, about 90 frames add up before it passes. Any time over the
    /// limit is discarded because the timer is reset to zero.
    /// </summary>
    private bool ProcessDialogueDelayTimer()
    {
        dialogueTransitionDelayTimer += Time.deltaTime;

        if (dialogueTransitionDelayTimer >= curDialogueLine.delayDuration)
        {
            dialogueTransitionDelayTimer = 0.0f;
            return true;
        }

        return false;
    }

    void Update()
    {
        if (!DialogueActive) return;

        ProcessDialogueQueue();
    }

    public void OnDialogueSlotClicked()
    {
        dialogueTransitionInputReceived = true;
    }

    /// <summary>
    /// Applies the linked node's knowledge and testimony updates at once and hides testimony if the
    /// node activates new testimony. Its knowledge elements are then added one by one, and its
    /// lines are queued after any lines already waiting.
    /// </summary>
    public void OnDialogueLinkSelected(string linkID, string linkName)
    {
        DialogueNode node = GetDialogue(dialogueActor.name, linkID);

        if (node != null)
        {
            knowledgeController.AddKnowledgeList(node.knowledgeDataToAdd, node.knowledgeLinkIDsToAdd);
            interrogationController.UpdateTestimonyDataAtActionGroup(node.targetActionGroupID,node.additionalTargetActionGroupIDs,node.testimonyToActivate);
            interrogationController.UpdateWitnessTestimonyData(node.witnessTestimonyToActivate);

            if (node.testimonyToActivate.Count > 0)
            {
                interrogationController.HideTestimony();
            }

            for(int i = 0; i < node.knowledgeDataToAdd.Count; i++)
            {
                knowledgeController.AddKnowledgeElement(node.knowledgeDataToAdd[i].knowledgeID, node.knowledgeDataToAdd[i].elementID);
            }

            EnqueueDialogue(node);
        }
        else
        {
            Debug.LogError("DialogueController: Couldn't find node " + linkID);
        }
    }

    public void OpenContextMenu(Vector3 pos)
    {
        dp.OpenContextMenu(pos);

        // Opening the context menu also hides the knowledge description panel if one exists.
        if(kdp)
        {
            kdp.Hide();
        }
    }

    public void CloseContextMenu()
    {
        dp.CloseContextMenu();
    }
}
