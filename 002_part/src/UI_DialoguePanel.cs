using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// The HUD dialogue box. Conversation and testimony lines are shown in its slots, newest at the
/// bottom, older ones fading out. Clicks and text links go back to the DialogueController.
/// </summary>
public class UI_DialoguePanel : BasePanel
{
    [SerializeField]
    private UI_DialogueSlot[] slots;
    /// <summary>
    /// The empty buffer of each slot, on the opposite side of the box, in the same order as slots.
    /// </summary>
    [SerializeField]
    private RectTransform[] slotBuffers;
    [SerializeField]
    private Image background;
    [SerializeField]
    private RectTransform contextMenu;
    [SerializeField]
    private UI_DialogueTopicPanel topicPanel;
    [SerializeField]
    private Vector2 exorcismPosition;

    private DialogueController dc;
    private InterrogationController ic;
    private KnowledgeController kc;
    private TimelineController tc;
    private UI_PortraitPanel portraitPanel;
    private UI_KnowledgeDescriptionPanel kdp;
    private DialogueModelController models;

    private Vector2 dialoguePosition;
    private bool slotsInitialized;
    private bool onExorcism;
    private int linesShown; // since the last clear; slots are used in turn
    private UI_DialogueSlot current;

    /// <summary>
    /// Ask and present are offered during testimony once the lines are done, unless queuing is
    /// locked or a tutorial line is up. Asking is not offered during the accusation.
    /// </summary>
    public bool AskButtonActive { get { return OptionsOpen && ic.Mode != InterrogationMode.Accusation; } }
    public bool PresentButtonActive { get { return OptionsOpen; } }

    private bool OptionsOpen
    {
        get
        {
            return ic.TestimonyActive && !ic.IsEndingTestimony && dc.DialogueCleared && dc.AllowDialogueQueue
                && !uiManager.IsTutorialDialogueSlotActive;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        dialoguePosition = rect.anchoredPosition;
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        dc = gm.dialogueController;
        ic = gm.interrogationController;
        kc = gm.knowledgeController;
        tc = gm.timelineController;
        portraitPanel = uiManager.GetPanel(PanelGroupType.HUD, "portrait") as UI_PortraitPanel;
        kdp = uiManager.GetPanel(PanelGroupType.HUD, "knowledgeDescription") as UI_KnowledgeDescriptionPanel;
        models = gm.levelController.DialogueModels;

        // This runs on every level load, but a slot subscribes to its typewriter in Initialize,
        // so the slots are set up only once.
        if (!slotsInitialized)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].Initialize(this, gm.settingsController, OnLinkClicked, slotBuffers[i]);
            }
            slotsInitialized = true;
            ClearSlots();
        }
    }

    public override void Reinitilize()
    {
        base.Reinitilize();
        ClearSlots();
        AssignBackground(null);
        CloseContextMenu();
        SetPositionForDialogue();
    }

    /// <summary>
    /// A panel that was hidden starts empty; one already showing keeps its lines.
    /// </summary>
    public void Show(NonPlayerActor actor)
    {
        if (!isVisible) ClearSlots();
        onExorcism = false;
        portraitPanel.Show();
        if (models) models.ActivateCameras();
        Show();
    }

    public void ShowOnExorcism()
    {
        if (!isVisible) ClearSlots();
        onExorcism = true;
        Show();
    }

    public override void Hide()
    {
        base.Hide();
        portraitPanel.Hide();
        if (models) models.DeactivateCameras();
        CloseContextMenu();
    }

    /// <summary>
    /// Only the witness, on the right, with its neutral portrait.
    /// </summary>
    public void UpdatePortraitsForTestimony(NonPlayerActor actor)
    {
        portraitPanel.AssignPortrait(actor.name, string.Empty, DialogueSpeaker.Right);
    }

    /// <summary>
    /// Shows line in the next slot. Without useTimedUpdate the whole text appears at once.
    /// Testimony lines keep the portraits, and take the contradiction colour in contradiction mode.
    /// hasMoreToShow shows the next-line arrow.
    /// </summary>
    public void UpdateText(DialogueLine line, bool useTimedUpdate, bool isTestimony, bool hasMoreToShow)
    {
        UI_DialogueSlot previous = current;
        bool prevSlotSameSide = previous != null && previous.speaker == line.speaker;
        current = slots[linesShown % slots.Length];
        linesShown++;

        // The exorcism panel shows its own portraits; the level's 3-D models, if any, act the line out.
        if (!isTestimony && !onExorcism)
        {
            portraitPanel.AssignPortrait(line.speakerModel, line.listenerModel, line.speaker, line.sExpression, line.lExpression);
            if (models)
            {
                models.ActivateModels(line);
                models.PlayAnim(line);
            }
        }

        current.AssignData(line.text, line.termID, GetKnowledgeName(line.knowledgeID), line.speaker);
        if (!useTimedUpdate)
        {
            current.SkipAnimation();
        }
        current.isBeingContradicted = isTestimony && ic.Mode == InterrogationMode.Contradiction;
        current.showNextLineArrow = hasMoreToShow;
        current.SetVisibility(DialogueSlotVisibility.FullyVisible);
        current.Show(prevSlotSameSide);

        // The line before is half visible, older ones nearly invisible.
        for (int k = 1; k < Mathf.Min(linesShown, slots.Length); k++)
        {
            UI_DialogueSlot older = slots[(linesShown - 1 - k) % slots.Length];
            older.showNextLineArrow = false;
            older.SetVisibility(k == 1 ? DialogueSlotVisibility.HalfVisible : DialogueSlotVisibility.NearlyInvisible);
        }

        if (previous != null && previous != current)
        {
            previous.ReduceBuffer();
        }
    }

    /// <summary>
    /// A statement of the witness's testimony, spoken from the right side.
    /// </summary>
    public void UpdateTextForTestimony(string text, string locDescID, bool useTimedUpdate)
    {
        DialogueLine line = new DialogueLine(text);
        line.speaker = DialogueSpeaker.Right;
        line.termID = locDescID;
        UpdateText(line, useTimedUpdate, true, false);
    }

    /// <summary>
    /// The first click finishes the typewriter, the next one moves the dialogue on.
    /// </summary>
    public void OnDialogueSlotClicked()
    {
        if (!isVisible) return;

        if (current != null && !current.animationFinished)
        {
            current.SkipAnimation();
            return;
        }

        dc.OnDialogueSlotClicked();
    }

    /// <summary>
    /// Skips the rest of the conversation.
    /// </summary>
    public void Skip()
    {
        if (current != null) current.SkipAnimation();
        dc.SkipDialogue();
    }

    /// <summary>
    /// Skips the current line only.
    /// </summary>
    public void SkipIntermittently()
    {
        if (current != null) current.SkipAnimation();
        dc.OnDialogueSlotClicked();
    }

    /// <summary>
    /// Presents the knowledge chosen in the investigation panel to the witness.
    /// </summary>
    public void Present()
    {
        ic.Present();
    }

    /// <summary>
    /// Pauses or resumes the testimony playback, but not while lines are still to come.
    /// </summary>
    public void ToggleTestimonyPause()
    {
        if (!ic.TestimonyActive || !dc.DialogueCleared) return;

        tc.TogglePause();
    }

    /// <summary>
    /// The ask and present buttons of the knowledge description panel follow this panel's state.
    /// </summary>
    public void UpdateUIState()
    {
        if (kdp) kdp.UpdateUIState();
    }

    public void ClearDialogueSlotsForTutorial()
    {
        ClearSlots();
        UpdateUIState();
    }

    /// <summary>
    /// Only the current line stays while the daemon is revealed.
    /// </summary>
    public void UpdateSlotsForExorcismSuccess()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != current) slots[i].Hide();
        }
    }

    public void AssignBackground(Sprite sprite)
    {
        background.sprite = sprite;
        background.gameObject.SetActive(sprite != null);
    }

    public void OpenContextMenu(Vector3 pos)
    {
        contextMenu.position = pos;
        contextMenu.gameObject.SetActive(true);
    }

    public void CloseContextMenu()
    {
        contextMenu.gameObject.SetActive(false);
    }

    public void SetPositionForDialogue()
    {
        rect.anchoredPosition = dialoguePosition;
    }

    public void SetPositionForExorcism()
    {
        rect.anchoredPosition = exorcismPosition;
    }

    /// <summary>
    /// Back to where the exorcism started.
    /// </summary>
    public void SetWitnessDialoguePositionForExorcism()
    {
        SetPositionForExorcism();
    }

    public void OnLanguageChange()
    {
        for (int i = 0; i < Mathf.Min(linesShown, slots.Length); i++)
        {
            slots[i].OnLanguageChange();
        }
        portraitPanel.OnlanguageChange();
    }

    private void OnLinkClicked(string linkID, string linkName)
    {
        topicPanel.Show(linkName);
        dc.OnDialogueLinkSelected(linkID, linkName);
    }

    private void ClearSlots()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].Reset();
        }
        linesShown = 0;
        current = null;
    }

    /// <summary>
    /// The level's name for the knowledge, else its raw name, else the id.
    /// </summary>
    private string GetKnowledgeName(string knowledgeID)
    {
        if (string.IsNullOrEmpty(knowledgeID)) return string.Empty;

        string name = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_" + knowledgeID);
        if (!string.IsNullOrEmpty(name)) return name;

        KnowledgeData kd = kc.GetKnowledge(knowledgeID);
        return kd != null ? kd.name : knowledgeID;
    }
}
