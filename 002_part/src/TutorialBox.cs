/*
 * Runs one tutorial step. When asked to activate, it checks completion, ordering and dependency
 * rules against the previously active step, and then either ends that step or waits for it. It
 * then restricts player interaction, shows its lines one at a time, and finally applies a snapshot
 * that re-enables chosen buttons, tabs and objects and marks the step complete. TutorialController
 * keeps whatever Activate returns as the active step and passes it back in on the next request.
 * ModuleCompleted can defer to a separate end step. While the component is enabled, Update keeps a
 * pointer arrow on the required tab or the highlighted object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class TutorialBox: MonoBehaviour
{
    #region Serialized Fields
    /// <summary>
    /// Matched by TutorialController lookups and used to build the localization keys
    /// Tutorials/{id}_{index}.
    /// </summary>
    public TutorialModule id;
    [SerializeField] private bool debug;
    /// <summary>
    /// Filled from the UI manager's tutorial dialogue data in Initialize. Used as the fallback text
    /// whenever a translation comes back null or empty.
    /// </summary>
    private string[] dialogue;
    /// <summary>
    /// Made interactable by ApplySnapshot. The target buttons and tabs are instead handed to the UI
    /// manager's SaveTargetInteractions.
    /// </summary>
    [SerializeField] private Button[] snapshotButtons;
    [SerializeField] private Button[] targetButtons;
    [SerializeField] private UI_Tab[] snapshotTabs;
    [SerializeField] private UI_Tab[] targetTabs;
    /// <summary>
    /// Activated by ApplySnapshot and deactivated again by ExecuteEndActions.
    /// </summary>
    [SerializeField] private GameObject[] objectsToEnable;
    [SerializeField] private RectTransform dynamicTutorialArrow;
    [SerializeField] private bool allowPauseMenuAccess = true;
    [SerializeField] private bool activateActionPanel = false;
    [SerializeField] private bool allowSchedulePanelInteraction = true;
    [SerializeField] private bool allowKnowledgePanelInteraction = true;
    [SerializeField] private bool allowWorldSpaceInteraction = true;
    [SerializeField] private bool allowTimelineNavigation = true;
    [SerializeField] private bool allowSwitchTestimony = true;
    [SerializeField] private bool allowNotificationShortcut = true;
    [SerializeField] private bool allowDialogueQueue = true;
    [SerializeField] private bool allowSanctumAccess = true;
    [SerializeField] private bool pauseTime = false;
    [SerializeField] private bool freezeTooltip = false;
    [SerializeField] private bool silenceVO = true;
    [SerializeField] private bool lockDialogueUntilTutorialTextCleared;
    /// <summary>
    /// When set, and the previous step is unfinished but names this step as next, activation waits
    /// in a coroutine until that step completes instead of force-ending it.
    /// </summary>
    [SerializeField] private bool delayActivationUntilPrevTutorialCleared;
    [SerializeField] private bool delayActivationUntilDialogueCleared;
    [SerializeField] private bool clearDialogueOnActivation;
    /// <summary>
    /// When false, the last line stays on screen as an end line after the sequence, and the line
    /// index stays on it.
    /// </summary>
    [SerializeField] private bool clearEndDialogue = true;
    [SerializeField] private bool stopTimelineNavigationOnActivation;
    /// <summary>
    /// When set, the snapshot is applied at activation rather than after the last line, and ending
    /// the step also calls the dialogue controller's OnDialogueSlotClicked.
    /// </summary>
    [SerializeField] private bool applySnapshotImmediately;
    [SerializeField] private bool useDynamicArrowOnHighlightedObject;
    [SerializeField] private string dialogueId = string.Empty;
    [SerializeField] private string actorId = string.Empty;
    [SerializeField] private string highlightObjectID = string.Empty;
    /// <summary>
    /// Any value other than None or Daemon makes the arrow point at that knowledge tab until it
    /// becomes the active tab.
    /// </summary>
    [SerializeField] private KnowledgeType tabRequired = KnowledgeType.None;
    /// <summary>
    /// When a previous step names a next step, only that step may take over from it.
    /// </summary>
    [SerializeField] private TutorialBox next;
    /// <summary>
    /// All of these must be complete, or at least one of them when singleDependency is set.
    /// </summary>
    [SerializeField] private TutorialBox[] dependencies;
    [SerializeField] private bool singleDependency;
    /// <summary>
    /// When set, this step's module counts as finished only once that step completes, and the
    /// snapshot leaves target interactions disabled.
    /// </summary>
    [SerializeField] private TutorialBox endTutorial;
    #endregion

    #region Priv Variables
    /// <summary>
    /// Set on activation or load and cleared only by OnReset, so a step can activate at most once
    /// between resets.
    /// </summary>
    private bool activated;
    private bool completed;
    /// <summary>
    /// Raised by ContinueDialogue and polled by ProcessDialogue to advance one line.
    /// </summary>
    private bool nextDialogue;
    /// <summary>
    /// -1 while no line is shown; otherwise the index of the line on screen, which OnLanguageChange
    /// redisplays.
    /// </summary>
    private int currentDialogueIndex;
    #endregion 

    #region Helper Variables
    private PlayerController pc;
    private UIManager um;
    private DialogueController dc;
    private InterrogationController ic;
    private TimelineController tc;
    private TutorialController ttc;
    private UI_DialoguePanel dp;
    private UI_KnowledgeDescriptionPanel kdp;
    private UI_SchedulePanel sp;
    private UI_KnowledgePanel kp;
    private UI_NotificationBannerPanel nbp;
    private PlayerActionPanel actionPanel;
    private UnityAction<Button[], UI_Tab[]> saveTargetInteractions;
    private UnityAction enableTargetInteraction;
    private UnityAction disableInteractions;
    private UnityAction<bool, string, bool, UnityAction> updateDialogue;
    private string knowledgeID;
    /// <summary>
    /// Kept so the line sequence can be restarted or stopped, and so a pending delayed activation
    /// is not started twice.
    /// </summary>
    private Coroutine processDialogue, delayActivation;
    /// <summary>
    /// Last arrow target, so the arrow is only moved when the target changes.
    /// </summary>
    private RectTransform dynamicTutorialArrowTarget;
    private UI_ScheduleActionGroup targetActionGroup;
    private UI_Node targetNode;
    #endregion

    #region Interface 
    public bool AllowPauseMenuAccess => allowPauseMenuAccess; 

    /// <summary>
    /// Called by TutorialController to register the relevant references of each tutorial in the current level
    /// </summary>
    public void Initialize(GameManager gm, UIManager um, TutorialController ttc)
    {
        this.um = um;
        pc = gm.playerController;
        dc = gm.dialogueController;
        ic = gm.interrogationController;
        tc = gm.timelineController;
        this.ttc = ttc;

        // Each lookup uses an as-cast, so a panel of a different type leaves the field null.
        dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        sp = um.GetPanel(PanelGroupType.HUD, "schedule") as UI_SchedulePanel;
        kp = um.GetPanel(PanelGroupType.HUD, "knowledge") as UI_KnowledgePanel;
        kdp = um.GetPanel(PanelGroupType.HUD, "knowledgeDescription") as UI_KnowledgeDescriptionPanel;
        actionPanel = um.GetPanel(PanelGroupType.HUD, "playerAction") as PlayerActionPanel;
        nbp = um.GetPanel(PanelGroupType.HUD, "notificationBanner") as UI_NotificationBannerPanel;

        // Stored as delegates and invoked later during activation, the snapshot, loading and
        // ending.
        saveTargetInteractions = um.SaveTargetInteractions;
        enableTargetInteraction = um.EnableTargetInteractions;
        disableInteractions = um.DisableInteractions;
        updateDialogue = um.UpdateTutorialDialogue;

        dialogue = um.tutorialDialogueData.GetDialogue(id);
        currentDialogueIndex = -1;

        delayActivation = null;
        processDialogue = null;
        dynamicTutorialArrowTarget = null;

        // Kept disabled until activation so Update does not run for inactive steps.
        enabled = false;
    }

    /// <summary>
    /// Returns the step that should now be active: the previous one whenever a guard refuses or
    /// activation is deferred, and this step once it has taken over. Example: previous step A has
    /// next set to B. Activating C returns A unchanged. Activating B while A is unfinished either
    /// force-ends A and returns B, or, with the delay flag, starts a wait and still returns A.
    /// </summary>
    public TutorialBox Activate(TutorialBox prevActiveTutorial, string knowledgeID = "")
    {
        #region Activation Conditions
        if (debug) Debug.Log(id + ": Checking activation conditions");
        // CASE: Module already at its global clear condition
        if (ModuleCompleted())
        {
            if (debug) Debug.Log(id + ": ignoring activation. Module is already complete!");
            return prevActiveTutorial;
        }

        // CASE: Previous is active and this is not the next module for it
        if (prevActiveTutorial != null && prevActiveTutorial.next != null && prevActiveTutorial.next != this)
        {
            // A previous step that names some other next step keeps control, while a previous step
            // with no next step lets the checks continue.
            if (debug) Debug.Log(id + ": ignoring activation. This module is not the next module for " + prevActiveTutorial.id);
            return prevActiveTutorial;
        }

        // CASE: A dependency is not met
        if (dependencies != null)
        {
            // CASE: Only one dependency required
            if (singleDependency)
            {
                // One completed dependency is enough here; an empty array leaves allIncomplete
                // true and blocks activation.
                bool allIncomplete = true;
                for(int i = 0; i < dependencies.Length; i++)
                {
                    if(dependencies[i].HasCompleted())
                    {
                        allIncomplete = false;
                        break;
                    }
                }

                if(allIncomplete)
                {
                    if (debug) Debug.Log(id + ": ignoring activation. Dependencies are incomplete");
                    return prevActiveTutorial;
                }
            }

            // CASE: All dependencies required
            else
            {
                // Every dependency must be complete; an empty array passes.
                for (int i = 0; i < dependencies.Length; i++)
                {
                    if (!dependencies[i].HasCompleted())
                    {
                        if (debug) Debug.Log(id + ": ignoring activation. Dependencies are incomplete");
                        return prevActiveTutorial;
                    }
                }
            }
        }

        // CASE: This module is already active
        if (activated)
        {
            // prevActiveTutorial can be null here, since activated is also set by OnLoadData.
            if (debug) Debug.Log(id + ": ignoring activation. This module is already active! " + (prevActiveTutorial != null ? prevActiveTutorial.id.ToString() : ""));
            return prevActiveTutorial;
        }

        // CASE: Dialogue has not finished displaying
        if (delayActivationUntilDialogueCleared && !dc.DialogueCleared) return prevActiveTutorial;
        #endregion 

        #region Clean Up Previous Tutorial
        // Reached only after every guard passes. Decides whether the previous step ends now, ends
        // later, or blocks this one.
        if (prevActiveTutorial != null)
        {
            // CASE: Previous tutorial complete
            if (prevActiveTutorial.HasCompleted())
            {
                // A completed previous step still needs its end actions run, which clear its text,
                // hide its enabled objects and stop its Update.
                prevActiveTutorial.ExecuteEndActions();
                if (debug) Debug.Log(prevActiveTutorial.id + ": Processing end actions. ");
            }
            // CASE: Previous tutorial never marked complete 
            else if (prevActiveTutorial.next == this)
            {
                // CASE: Some module need to finish before the next can activate
                if (delayActivationUntilPrevTutorialCleared)
                {
                    // A wait already running means repeated requests are ignored until it finishes
                    // and re-requests activation through TutorialController.
                    if (delayActivation != null)
                    {
                        if (debug) Debug.Log(id + ": Skipping delay since delay already activated. ");
                        return prevActiveTutorial;
                    }
                    if (debug) Debug.Log(id + ": Delaying until prev tutorial cleared");
                    // The previous step is returned so the controller keeps it active while the
                    // coroutine waits.
                    delayActivation = StartCoroutine(DelayActivationUntilPrevModuleFinished(prevActiveTutorial, knowledgeID));
                    return prevActiveTutorial;
                }
                // CASE: There's no issue forcing completion of the previous tutorial
                else
                {
                    prevActiveTutorial.ExecuteEndActions();
                    if (debug) Debug.Log(id + ": No delay needed. Force Completing previous module");
                }
            }
            else
            {
                // Reaching here means the previous step is unfinished and, by the earlier guard,
                // has no next step, so it blocks any other step.
                if(debug) Debug.Log(id + ": PrevActiveTutorial still active " + prevActiveTutorial.id);
                return prevActiveTutorial;
            }
        } else
        {
            if (debug) Debug.Log(id + ": No previous tutorial exists");
        }
        #endregion 

        #region Activate this tutorial
        // Enabling the component starts Update, which repositions the arrow every frame.
        enabled = activated = true;
        if (debug) Debug.Log("---- Activating Tutorial Module " + id + " ----");

        // All interactions are disabled first; the snapshot later restores only the target ones.
        disableInteractions();
        pc.AllowWorldSpaceInteraction(allowWorldSpaceInteraction);
        actionPanel.SetActions(activateActionPanel);
        // Testimony switching is locked for the duration of the lines and set to this step's value
        // by ApplySnapshot.
        sp.AllowSwitchTestimony(false);
        um.FreezeTooltip = freezeTooltip;
        dc.lockDialogueForTutorialText = lockDialogueUntilTutorialTextCleared;

        if(tc.IsPaused != pauseTime)
            tc.IsPaused = pauseTime;

        if (silenceVO)
            AudioController.StopVO();
        
        if (clearDialogueOnActivation)
            dc.ClearDialogueQueue();

        dc.AllowDialogueQueue = allowDialogueQueue;
        ic.AllowSanctumAccess = allowSanctumAccess;
        dp.UpdateUIState();
        kdp.UpdateUIState();

        // The highlight is applied one frame later, so on a first activation the
        // highlighted-object arrow below finds no target on this frame.
        StartCoroutine(ApplyHighlightAfterFrameDelay());

        // The tab arrow takes priority over the highlighted-object arrow, using the same test as
        // Update.
        if (tabRequired != KnowledgeType.None && tabRequired != KnowledgeType.Daemon && kp.GetActiveTab() != tabRequired)
        {
            PositionDynamicTutorialArrow(kp.GetTabObject(tabRequired).GetComponent<RectTransform>());
        } 
        else if (useDynamicArrowOnHighlightedObject)
        {
            PositionDynamicTutorialArrowOnSelectedID();
        }

        sp.AllowTimelineNavigation(allowTimelineNavigation);
        if (allowTimelineNavigation) sp.EnableTimeMarker();
        else sp.DisableTimeMarker();

        // Ends any schedule drag, interrupts the central timeline's time lerp and pauses time,
        // which overrides the pauseTime setting above.
        if(stopTimelineNavigationOnActivation)
        {
            Debug.Log("Stopping timeline navigation on activation");
            sp.OnDragEnd();
            tc.centralTimeline.InterruptTimeLerp();
            tc.IsPaused = true;
        }


        nbp.allowBannerShortcut = allowNotificationShortcut;

        this.knowledgeID = knowledgeID;

        // With both a dialogue ID and an actor ID, the dialogue controller plays that dialogue and
        // is handed StartDialogue as its callback. Otherwise the tutorial lines start at once.
        if (!string.IsNullOrEmpty(dialogueId) && !string.IsNullOrEmpty(actorId))
        {
            if (debug) Debug.Log("Triggering standard dialogue: " + dialogueId);
            dc.StartDialogue(actorId, dialogueId, knowledgeID, StartDialogue, true);
        }
        else
        {
            if(debug) Debug.Log("Triggering Tutorial monologue");
            StartDialogue();
        }

        // Applied after the lines start, so snapshot objects appear while the lines are still
        // showing.
        if(applySnapshotImmediately)
            ApplySnapshot();

        return this;

        #endregion
    }

    /// <summary>
    /// Both setters receive the same ID, and the group or node they return is kept for arrow
    /// placement.
    /// </summary>
    private IEnumerator ApplyHighlightAfterFrameDelay()
    {
        yield return null;
        targetActionGroup = sp.SetActionGroupsInteractable(highlightObjectID);
        targetNode = kp.SetNodesInteractable(highlightObjectID);
    }

    /// <summary>
    /// Polls each frame until the previous step completes, then asks the controller to activate
    /// this step again, which re-runs every guard against the controller's current active step.
    /// </summary>
    IEnumerator DelayActivationUntilPrevModuleFinished(TutorialBox prevActiveTutorial, string knowledgeID = "")
    {
        if(debug) Debug.Log("---- Waiting for " + prevActiveTutorial.id + " to clear-----");

        while (!prevActiveTutorial.HasCompleted())
        {
            yield return null;
        }

        if (debug) Debug.Log("---- Attempting to activate " + id + " after delay-----");
        ttc.Activate(id, knowledgeID);
    }

    /// <summary>
    /// Hides the tutorial text, resets the line index, deactivates the objects the snapshot
    /// enabled, hides the arrow, marks the step complete and stops Update. Runs on a previous step
    /// when a later one takes over, and from OnReset.
    /// </summary>
    public void ExecuteEndActions()
    {
        if (debug) Debug.Log(id + ": Executing end actions");
        updateDialogue(false, string.Empty, true, null);
        currentDialogueIndex = -1;

        if(objectsToEnable != null)
        {
            for (int i = 0; i < objectsToEnable.Length; i++)
            {
                if (objectsToEnable[i] != null)
                {
                    objectsToEnable[i].SetActive(false);
                    if (debug) Debug.Log(objectsToEnable[i].name + ": being disabled");
                }
            }
        }

        if (dynamicTutorialArrow) dynamicTutorialArrow.gameObject.SetActive(false);

        completed = true;
        enabled = false;

        if (applySnapshotImmediately) dc.OnDialogueSlotClicked();
    }

    /// <summary>
    /// HasCompleted -> TUTORIAL SEQUENCE -> Module Desired Outcome Occurs 
    /// </summary>
    public bool HasCompleted() => completed;

    /// <summary>
    /// TUTORIAL SEQUENCE -> Module Desired Outcome Occurs  -> ModuleCompleted (if has no EndTutorial)
    /// </summary>
    public bool ModuleCompleted()
    {
        // Example: step A with endTutorial B reports its module complete only once B is complete,
        // even after A itself has completed.
        if (endTutorial)
            return endTutorial.HasCompleted();
        else
            return HasCompleted();
    }

    /// <summary>
    /// Restores a finished step from a save: its target interactions are saved and enabled again,
    /// and the activated and completed flags make Activate refuse it.
    /// </summary>
    public void OnLoadData()
    {
        saveTargetInteractions(targetButtons, targetTabs);
        enableTargetInteraction();
        completed = activated = true;
    }

    /// <summary>
    /// Runs the end actions, then returns every restriction this step could have applied to its
    /// permissive default. Clearing all three flags lets the step activate again.
    /// </summary>
    public void OnReset()
    {
        ExecuteEndActions();
        if (processDialogue != null) StopCoroutine(processDialogue);
        dc.lockDialogueForTutorialText = false;

        pc.AllowWorldSpaceInteraction(true);
        actionPanel.SetActions(true);
        sp.SetActionGroupsInteractable(string.Empty);
        sp.AllowSwitchTestimony(true);
        kp.SetNodesInteractable(string.Empty);
        enabled = completed = activated = false;
    }
    /// <summary>
    /// Redisplays the current line in the new language; index -1 means no line is showing. Only a
    /// last line kept on screen (clearEndDialogue off) is shown without a continue callback.
    /// </summary>
    public void OnLanguageChange()
    {
        if (currentDialogueIndex != -1)
        {
            string currDialogue = I2.Loc.LocalizationManager.GetTranslation("Tutorials/" + id + "_" + currentDialogueIndex);
            if (!clearEndDialogue && currentDialogueIndex == dialogue.Length - 1)
            {
                updateDialogue(true, string.IsNullOrEmpty(currDialogue) ? dialogue[currentDialogueIndex] : currDialogue, true, null);
            }
            else
            {
                updateDialogue(true, string.IsNullOrEmpty(currDialogue) ? dialogue[currentDialogueIndex] : currDialogue, false, ContinueDialogue);
            }
        }
    }

    #region
    /// <summary>
    /// Runs only while enabled, that is between activation and the end actions, so the arrow
    /// follows tab changes and the highlighted object.
    /// </summary>
    private void Update()
    {
        if (tabRequired != KnowledgeType.None && tabRequired != KnowledgeType.Daemon && kp.GetActiveTab() != tabRequired)
        {
            PositionDynamicTutorialArrow(kp.GetTabObject(tabRequired).GetComponent<RectTransform>());
        }
        else if (useDynamicArrowOnHighlightedObject)
        {
            PositionDynamicTutorialArrowOnSelectedID();
        }
    }

    /// <summary>
    /// Restarts the sequence from the first line, stopping any sequence already running.
    /// </summary>
    private void StartDialogue()
    {
        if (processDialogue != null)
        {
            StopCoroutine(processDialogue);
            processDialogue = null;
        }
        processDialogue = StartCoroutine(ProcessDialogue());
    }

    /// <summary>
    /// Passed to the dialogue UI as the continue callback; the wait in ProcessDialogue sees the
    /// flag on a later frame.
    /// </summary>
    private void ContinueDialogue()
    {
        nextDialogue = true;
    }

    IEnumerator ProcessDialogue()
    {
        if(debug) Debug.Log("Processing dialogue for " + id);
        if (dialogue != null && dialogue.Length > 0)
        {
            for (int i = 0; i < dialogue.Length; i++)
            {
                // Reset before the line is shown so an earlier continue cannot skip it.
                nextDialogue = false;
                currentDialogueIndex = i;

                string currDialogue = I2.Loc.LocalizationManager.GetTranslation("Tutorials/" + id + "_" + currentDialogueIndex);
                // CASE: EndDialogue is the last dialogue
                if (!clearEndDialogue && i == dialogue.Length - 1)
                {
                    updateDialogue(true, string.IsNullOrEmpty(currDialogue) ? dialogue[i] : currDialogue, true, ContinueDialogue);
                }
                else
                {
                    updateDialogue(true, string.IsNullOrEmpty(currDialogue) ? dialogue[i] : currDialogue, false, ContinueDialogue);
                    yield return new WaitUntil(() => nextDialogue);
                }
            }

            if (clearEndDialogue)
            {
                updateDialogue(false, string.Empty, true, null);
                currentDialogueIndex = -1;
            }
        }

        // Unless it was applied at activation, the snapshot runs here after the last line and
        // marks the step complete; with no lines this happens at once.
        if(!applySnapshotImmediately)
            ApplySnapshot();

        // Releases the dialogue lock that activation set from
        // lockDialogueUntilTutorialTextCleared.
        dc.lockDialogueForTutorialText = false;
    }

    /// <summary>
    /// Makes the chosen buttons and tabs interactable, activates the listed objects, and shows the
    /// arrow when highlighting is used. It then restores testimony switching, saves the target
    /// buttons and tabs with the UI manager, and marks the step complete. Target interactions are
    /// enabled here only when there is no endTutorial.
    /// </summary>
    private void ApplySnapshot()
    {
        if (snapshotButtons != null)
        {
            for (int i = 0; i < snapshotButtons.Length; i++)
            {
                snapshotButtons[i].interactable = true;
            }
        }
        if (snapshotTabs != null)
        {
            for (int i = 0; i < snapshotTabs.Length; i++)
            {
                snapshotTabs[i].Interactable = true;
                if (debug) Debug.Log(snapshotTabs[i].name + " interactable? " + snapshotTabs[i].Interactable.ToString());
            }
        }
        if (objectsToEnable != null)
        {
            for (int i = 0; i < objectsToEnable.Length; i++)
            {
                if (objectsToEnable[i] != null) objectsToEnable[i].SetActive(true);
            }
        }

        if (useDynamicArrowOnHighlightedObject && dynamicTutorialArrow)
            dynamicTutorialArrow.gameObject.SetActive(true);

        sp.AllowSwitchTestimony(allowSwitchTestimony);
        saveTargetInteractions(targetButtons, targetTabs);
        if(endTutorial == null)
            enableTargetInteraction();
        completed = true;
    }

    /// <summary>
    /// Places the arrow at the horizontal centre of the target's top edge; world corner 0 is
    /// bottom-left and corner 2 is top-right. Example: corner x values 100 and 300 with a top y of
    /// 500 give position (200, 500).
    /// </summary>
    private void PositionDynamicTutorialArrow(RectTransform target)
    {
        if (dynamicTutorialArrow != null && dynamicTutorialArrowTarget != target)
        {
            dynamicTutorialArrowTarget = target;
            Vector3[] corners = new Vector3[4];
            dynamicTutorialArrowTarget.GetWorldCorners(corners);
            dynamicTutorialArrow.position = new Vector2((corners[0].x + corners[2].x) * 0.5f, corners[2].y);
        }
    }

    private void PositionDynamicTutorialArrowOnSelectedID()
    {
        // With no highlight ID the arrow is hidden instead of moved.
        if (string.IsNullOrEmpty(highlightObjectID))
        {
            if (dynamicTutorialArrow.gameObject.activeSelf)
                dynamicTutorialArrow.gameObject.SetActive(false);
            return;
        }

        RectTransform target = null;

        // A schedule action group takes priority over a knowledge node when both were found.
        if (targetActionGroup != null)
        {
            target = targetActionGroup.GetComponent<RectTransform>();
        }
        else if (targetNode != null)
        {
            target = targetNode.GetComponent<RectTransform>();
        }

        if (target != null)
        {
            PositionDynamicTutorialArrow(target);
        }
    }
    #endregion
    #endregion
}
