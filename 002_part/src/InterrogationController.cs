using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs the deduction loop with the current witness: its testimony replayed, evidence presented
/// against its statements, the accusation by opportunity, means and motive, then the confession,
/// the sanctum and the exorcism.
/// </summary>
public class InterrogationController : MonoBehaviour
{
    public AccusationMode AccusationMode { get; set; }
    public InterrogationMode Mode { get; private set; }
    public bool TestimonyActive { get; private set; }
    /// <summary>
    /// True while the witness answers something presented to it.
    /// </summary>
    public bool IsAsking { get; private set; }
    public bool IsEndingTestimony { get; private set; }
    public bool AllowSanctumAccess { get; set; } = true;
    /// <summary>
    /// Keyed as actorID_contradictionID, the contradiction being the id of what was presented.
    /// </summary>
    public List<string> ContradictionsTriggered { get; private set; } = new List<string>();
    public PlayerSolutionData PlayerSolution { get; private set; }

    /// <summary>
    /// Evidence can be presented for the accusation, or while the witness's statements still have
    /// contradictions; never during the confession.
    /// </summary>
    public bool PresentAvailable
    {
        get
        {
            return dialogueActor != null && AccusationMode != AccusationMode.Finished &&
                (Mode == InterrogationMode.Accusation || !dialogueActor.scheduleController.ContradictionsExhausted);
        }
    }

    public RecordableActor dialogueActor;

    private LevelController lc;
    private DialogueController dc;
    private KnowledgeController kc;
    private TimelineController tc;
    private ReplayController rc;
    private AudioController ac;
    private ExorcismController ec;
    private TutorialController ttc;
    private PlayerController pc;

    private UI_DialoguePanel dp;
    private UI_SchedulePanel sp;
    private UI_InvestigationPanel ip;
    private UI_AccusationPanel ap;
    private UI_SanctumPanel sanctum;
    private ContradictionPanel contradictionPanel;
    private TestimonyOverlayPanel overlay;

    private readonly List<PlayerSolutionData> solutions = new List<PlayerSolutionData>();
    private RecordableActor testimonyActor; // whose testimony music and sight lines are on
    private string selectedID;              // the knowledge last chosen, presented by Present
    private UnityAction resumeAction;       // runs when an interrupted testimony plays again
    private bool wasPaused;
    private bool exorcising;
    private Coroutine confessionEnd;

    public void Initialize(GameManager gm, UIManager um)
    {
        lc = gm.levelController;
        dc = gm.dialogueController;
        kc = gm.knowledgeController;
        tc = gm.timelineController;
        rc = gm.replayController;
        ac = gm.audioController;
        ec = gm.exorcismController;
        ttc = gm.tutorialController;
        pc = gm.playerController;

        dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        sp = um.GetPanel(PanelGroupType.HUD, "schedule") as UI_SchedulePanel;
        ip = um.GetPanel(PanelGroupType.HUD, "investigation") as UI_InvestigationPanel;
        contradictionPanel = um.GetPanel(PanelGroupType.HUD, "contradiction") as ContradictionPanel;
        ap = um.GetComponentInChildren<UI_AccusationPanel>(true);
        overlay = um.GetComponentInChildren<TestimonyOverlayPanel>(true);
        sanctum = um.sanctumPanel;

        sp.HookupSwitchTestimonyEvent(OnSwitchTestimony);
    }

    public void ReInitialize()
    {
        if (confessionEnd != null) StopCoroutine(confessionEnd);
        confessionEnd = null;
        dialogueActor = testimonyActor = null;
        PlayerSolution = null;
        selectedID = null;
        resumeAction = null;
        Mode = InterrogationMode.Inactive;
        AccusationMode = AccusationMode.Suspect;
        TestimonyActive = IsAsking = IsEndingTestimony = exorcising = false;
        AllowSanctumAccess = true;
        ContradictionsTriggered.Clear();
        solutions.Clear();
    }

    public void AssignActor(RecordableActor actor)
    {
        dialogueActor = actor;
        PlayerSolution = solutions.Find(s => s.suspectID == actor.name);
        if (PlayerSolution == null)
        {
            PlayerSolution = new PlayerSolutionData(actor.name,
                new PlayerSolutionEntry(PartCount(actor, AccusationMode.Opportunity)),
                new PlayerSolutionEntry(PartCount(actor, AccusationMode.Means)),
                new PlayerSolutionEntry(PartCount(actor, AccusationMode.Motive)));
            solutions.Add(PlayerSolution);
        }
    }

    /// <summary>
    /// Back to the testimony, or to nothing, with no accusation category chosen; a finished
    /// accusation stays finished.
    /// </summary>
    public void ResetMode()
    {
        if (AccusationMode != AccusationMode.Finished)
        {
            AccusationMode = AccusationMode.Suspect;
        }
        Mode = TestimonyActive ? InterrogationMode.Testimony : InterrogationMode.Inactive;
        if (TestimonyActive)
        {
            sp.SetInteraction(TimelineState.Replaying);
        }
        UpdateAccusationPanel();
    }

    #region Testimony
    /// <summary>
    /// Replays the witness's testimony from its start.
    /// </summary>
    public void ShowTestimony()
    {
        Show(false);
    }

    /// <summary>
    /// Shows the testimony paused where the time line stands.
    /// </summary>
    public void ShowTestimonyPaused()
    {
        Show(true);
    }

    private void Show(bool paused)
    {
        bool fresh = !TestimonyActive;
        TestimonyData td = dialogueActor.GetTestimonyData();
        td.hasBeenSeen = true;

        // The witness's alibi is the primary schedule; the others replay the schedules that the
        // testimony names for them, or their own alibis.
        List<RecordableActor> actors = lc.GetAIActors();
        for (int i = 0; i < actors.Count; i++)
        {
            ActorScheduleController schedule = actors[i].scheduleController;
            if (!schedule) continue;
            TestimonyDataElement element = td.elements.Find(e => e.actorID == actors[i].name);
            schedule.SetAsPrimarySchedule(actors[i] == dialogueActor);
            schedule.SetIndex(element != null ? element.scheduleIndex : 0);
        }

        TestimonyActive = true;
        IsAsking = false;
        Mode = InterrogationMode.Testimony;

        if (testimonyActor != dialogueActor)
        {
            if (testimonyActor)
            {
                ac.ActivateTestimonyMusic(testimonyActor.GetID(), false);
                testimonyActor.SetLOSForInvestigation();
            }
            ac.ActivateTestimonyMusic(dialogueActor.GetID(), true);
            dialogueActor.SetLOSForTestimony(true);
            testimonyActor = dialogueActor;
        }
        if (fresh)
        {
            pc.playerActor.OnShowTestimony();
            dp.Show(dialogueActor);
        }
        if (overlay)
        {
            overlay.SetTitle(dialogueActor.GetDisplayName());
            overlay.Show();
        }

        // Back to the start before the replay state is set: at the end, that state would stop the clock.
        if (!paused)
        {
            resumeAction = null;
            tc.SetTime(0f);
        }
        rc.ShowIndividualReplay(paused);
        if (AccusationMode == AccusationMode.Finished)
        {
            sp.ShowCombinedSchedule();
            sp.TestmonyEnd();
        }

        wasPaused = tc.IsPaused;
        ac.SetTimelineIsPaused(wasPaused);
        dialogueActor.scheduleController.UpdateDialogue(true);
        OfferAccusation();
        dp.UpdateUIState();
    }

    /// <summary>
    /// Ends the testimony; the conversation closes once its remaining lines are read.
    /// </summary>
    public void HideTestimony()
    {
        if (testimonyActor == null) return;

        dc.postDialogueAction = dc.HideDialogue;
        StartCoroutine(EndTestimony());
    }

    private IEnumerator EndTestimony()
    {
        IsEndingTestimony = true;
        TestimonyActive = IsAsking = false;
        Mode = InterrogationMode.Inactive;
        resumeAction = null;

        rc.HideReplay();
        if (overlay) overlay.Hide();
        if (ap && ap.IsVisible()) ap.CancelAccusation();
        ac.ActivateTestimonyMusic(testimonyActor.GetID(), false);
        ac.SetTimelineIsPaused(false);
        testimonyActor.SetLOSForInvestigation();
        testimonyActor.scheduleController.isPrimarySchedule = false;
        testimonyActor = null;
        dp.UpdateUIState();

        // The dialogue controller waits for this before giving control back to the player.
        yield return null;
        IsEndingTestimony = false;
    }

    /// <summary>
    /// Pauses the testimony; onResume runs when it plays again. Called at each new statement when
    /// auto-pause is on, and with null when the game pauses.
    /// </summary>
    public void InterruptTestimony(UnityAction onResume)
    {
        if (onResume != null)
        {
            resumeAction = onResume;
        }
        if (!tc.IsPaused)
        {
            ac.PlayInterruptTimeline();
            tc.IsPaused = true;
        }
    }

    private void Update()
    {
        if (!TestimonyActive) return;

        if (tc.IsPaused != wasPaused)
        {
            wasPaused = tc.IsPaused;
            ac.SetTimelineIsPaused(wasPaused);
            if (!wasPaused && resumeAction != null)
            {
                UnityAction action = resumeAction;
                resumeAction = null;
                ac.PlayResumeTimeline();
                action();
            }
        }

        // The confession seen whole and played to its end opens the way to the exorcism.
        if (AccusationMode == AccusationMode.Finished && !exorcising && !IsAsking && wasPaused &&
            tc.GetCurTime() >= tc.GetTotalTime() && dialogueActor.scheduleController.AllAlibiSeen())
        {
            confessionEnd = StartCoroutine(EndConfession());
        }
    }

    /// <summary>
    /// A label of the schedule panel was clicked: that witness is talked to, which shows its
    /// testimony.
    /// </summary>
    private void OnSwitchTestimony(RecordableActor actor)
    {
        if (IsAsking || !sp.IsTestimonySwitchAllowed()) return;

        dc.StartDialogue(actor.name);
    }

    /// <summary>
    /// Merges the given schedules into their actors' alibis at the target statement and the
    /// additional ones. Without a target they are merged at the statement playing, or replace the
    /// alibi when none is. The actors' rows of the schedule panel show the new statements.
    /// </summary>
    public void UpdateTestimonyDataAtActionGroup(string targetActionGroupID, List<string> additionalIDs, List<TestimonyDataElement> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            ActorScheduleController schedule = lc.GetAIActor(data[i].actorID).scheduleController;
            if (string.IsNullOrEmpty(targetActionGroupID))
            {
                if (schedule.GetCurActionGroup() != null) schedule.MergeScheduleAtCurrentAction(data[i].scheduleIndex);
                else schedule.ReplaceAlibiTimeline(data[i].scheduleIndex);
            }
            else
            {
                schedule.MergeScheduleAtSpecificAction(data[i].scheduleIndex, targetActionGroupID);
                for (int j = 0; j < additionalIDs.Count; j++)
                {
                    schedule.MergeScheduleAtSpecificAction(data[i].scheduleIndex, additionalIDs[j]);
                }
            }
            sp.OnRefreshSchedule(schedule.name);
        }
    }

    /// <summary>
    /// The current witness tells what it saw of other actors: each element names the actor and
    /// the schedule of that actor which this witness's account is.
    /// </summary>
    public void UpdateWitnessTestimonyData(List<TestimonyDataElement> data)
    {
        AddWitnessTimelines(dialogueActor, data);
    }

    private void AddWitnessTimelines(RecordableActor witness, List<TestimonyDataElement> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            RecordableActor actor = lc.GetAIActor(data[i].actorID);
            TestimonyData td = actor.GetTestimonyData();
            td.witnessTimelines.RemoveAll(w => w.actorID == witness.name);
            td.witnessTimelines.Add(new TestimonyDataElement { actorID = witness.name, scheduleIndex = data[i].scheduleIndex, visibleInUI = data[i].visibleInUI });
            actor.scheduleController.UpdateVerificationStates();
        }
    }
    #endregion

    #region Presenting
    /// <summary>
    /// Shows the chosen knowledge in the investigation panel, its node selected and seen (no longer
    /// new or updated, its banner gone); Present then presents it.
    /// </summary>
    public void OnKnowledgeSelected(string id)
    {
        selectedID = id;
        KnowledgeData kd = kc.GetKnowledge(id);
        if (kd != null)
        {
            kd.isNew = kd.isUpdated = false;
            ip.NavigateToData(id);
            ip.OnKnowledgeSelected(kd);
        }
    }

    /// <summary>
    /// Presents the chosen knowledge: for the accusation, or against the witness's statements.
    /// Evidence that contradicts none is asked about, if the witness has a node of its id.
    /// </summary>
    public void Present()
    {
        if (dialogueActor == null || string.IsNullOrEmpty(selectedID)) return;

        if (Mode == InterrogationMode.Accusation)
        {
            Accuse(selectedID, GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_" + selectedID);
            return;
        }

        string id = selectedID;
        dialogueActor.scheduleController.VerifyActionGroupsWithEvidence(id);
        string reply = Contradict(dialogueActor, id);
        if (!string.IsNullOrEmpty(reply))
        {
            Mode = InterrogationMode.Contradiction;
            tc.IsPaused = true;
            sp.SetInteraction(TimelineState.Interrogation, InterrogationMode.Contradiction);
            // A reply that brings new testimony is a contradiction; otherwise the witness insists
            // on a statement now in conflict.
            DialogueNode node = dc.GetDialogue(dialogueActor.name, reply);
            contradictionPanel.Show(node != null && node.testimonyToActivate.Count > 0, () => Respond(OnResponseEnded, id, reply));
        }
        else if (dc.GetDialogue(dialogueActor.name, id) != null)
        {
            Respond(OnResponseEnded, id, id);
        }
        else
        {
            Respond(OnResponseEnded, id, PresentAvailable ? dialogueActor.GetContradictionFailDialogue() : dialogueActor.GetAskFailDialogue());
        }
    }

    /// <summary>
    /// Records the contradiction of the first statement still standing that id contradicts, marks
    /// that statement conflicting and applies its reply's testimony. Returns the reply's id, empty
    /// when nothing is contradicted.
    /// </summary>
    private string Contradict(RecordableActor actor, string id)
    {
        ActorScheduleController schedule = actor.scheduleController;
        string reply = schedule.ValidateContradiction(id);
        if (string.IsNullOrEmpty(reply)) return reply;

        ScheduleActionGroupData group = schedule.activeTimelineData.items.Find(g => !g.conflicting && g.ValidateContradiction(id) == reply);
        string key = actor.GetID() + "_" + id;
        if (!ContradictionsTriggered.Contains(key))
        {
            ContradictionsTriggered.Add(key);
        }
        schedule.SetConflictingStateAtSpecificAction(group.id);

        DialogueNode node = dc.GetDialogue(actor.name, reply);
        if (node != null)
        {
            UpdateTestimonyDataAtActionGroup(string.IsNullOrEmpty(node.targetActionGroupID) ? group.id : node.targetActionGroupID,
                node.additionalTargetActionGroupIDs, node.testimonyToActivate);
            AddWitnessTimelines(actor, node.witnessTestimonyToActivate);
        }
        return reply;
    }

    /// <summary>
    /// The witness answers with the given nodes, the testimony paused; then runs. Nodes may
    /// unlock the witness's sanctum evidence.
    /// </summary>
    private void Respond(UnityAction then, string knowledgeID, params string[] nodeIDs)
    {
        IsAsking = true;
        tc.IsPaused = true;
        dc.postDialogueAction = then;

        for (int i = 0; i < nodeIDs.Length; i++)
        {
            DialogueNode node = dc.GetDialogue(dialogueActor.name, nodeIDs[i]);
            if (node == null) continue;

            dialogueActor.UnlockSanctumEvidence(node.sanctumRoomsToUnlock.ToArray());
            dc.EnqueueDialogue(node, knowledgeID);
        }
        dp.UpdateUIState();
    }

    private void OnResponseEnded()
    {
        IsAsking = false;
        if (Mode == InterrogationMode.Contradiction)
        {
            Mode = InterrogationMode.Testimony;
            sp.SetInteraction(TimelineState.Replaying);
        }

        if (AllowSanctumAccess && dialogueActor.NewSanctumEvidenceUnlocked())
        {
            EnterSanctum(false);
        }
        else
        {
            OfferAccusation();
        }
        dp.UpdateUIState();
    }
    #endregion

    #region Accusation
    /// <summary>
    /// A suspect (one with a final timeline) left with nothing to contradict is accused: the
    /// testimony stops and the accusation panel opens.
    /// </summary>
    private void OfferAccusation()
    {
        ActorScheduleController schedule = dialogueActor.scheduleController;
        if (AccusationMode != AccusationMode.Suspect || Mode != InterrogationMode.Testimony || IsAsking ||
            !schedule.ContradictionsExhausted || !schedule.AccusationAvailable) return;

        tc.IsPaused = true;
        ttc.Activate(TutorialModule.Accusation_Interrupt);
        UpdateAccusationPanel();
        ap.Show();
    }

    /// <summary>
    /// The accusation panel chose a category and its part: the witness's statements, or evidence,
    /// are presented for it next.
    /// </summary>
    public void OnAccusationTypeSelected()
    {
        Mode = InterrogationMode.Accusation;
        tc.IsPaused = true;
        sp.SetInteraction(TimelineState.Interrogation, InterrogationMode.Accusation);
        dp.UpdateUIState();
    }

    public void OnScheduleActionGroupSelected(string actorID, string scheduleID, string actionGroupID, string locID, Vector3 pos)
    {
        // Only statements of the suspect's own testimony are presented.
        if (Mode == InterrogationMode.Accusation && dialogueActor != null && actorID == dialogueActor.name &&
            dialogueActor.scheduleController.IsAlibiFound(actionGroupID))
        {
            Accuse(actionGroupID, locID);
        }
    }

    /// <summary>
    /// A right id fills the part and the witness gives that part's answer, and the category's
    /// success line once every part is filled; a wrong one is refused with the fail line.
    /// </summary>
    private void Accuse(string id, string locID)
    {
        PlayerSolutionEntry entry = CurrentEntry();
        if (entry == null) return;

        AccusationMode mode = AccusationMode;
        int part = entry.index;
        bool right = part >= 0 && part < entry.ids.Count && !entry.ids.Contains(id) && Proves(mode, id);
        List<string> replies = new List<string>();
        if (right)
        {
            entry.ids[part] = id;
            entry.locIDs[part] = locID;
            replies.Add(dialogueActor.GetAccusationDialogue(mode, part));
            if (!entry.ids.Exists(string.IsNullOrEmpty))
            {
                replies.Add(dialogueActor.GetAccusationDialogue(mode, entry.ids.Count));
            }
        }
        else
        {
            replies.Add(dialogueActor.GetAccusationDialogue(mode, -1));
        }

        AccusationMode = AccusationMode.Suspect;
        UpdateAccusationPanel();
        Respond(OnResponseEnded, string.Empty, replies.ToArray());
    }

    /// <summary>
    /// Opportunity is a specific statement of the suspect's; means and motive are the physical or
    /// psychological evidence of one of its statements, or a statement whose evidence was found.
    /// </summary>
    private bool Proves(AccusationMode mode, string id)
    {
        List<ScheduleActionGroupData> items = dialogueActor.scheduleController.activeTimelineData.items;
        for (int i = 0; i < items.Count; i++)
        {
            ScheduleActionGroupData g = items[i];
            switch (mode)
            {
                case AccusationMode.Opportunity:
                    if (g.id == id && g.truthOfSpecificity) return true;
                    break;
                case AccusationMode.Means:
                    if (g.truthOfPhysicialityEvidenceID == id || (g.id == id && g.truthOfPhysicalityFound)) return true;
                    break;
                case AccusationMode.Motive:
                    if (g.truthOfMotiviationEvidenceID == id || (g.id == id && g.truthOfMotivationFound)) return true;
                    break;
            }
        }
        return false;
    }

    private PlayerSolutionEntry CurrentEntry()
    {
        switch (AccusationMode)
        {
            case AccusationMode.Opportunity: return PlayerSolution.opportunity;
            case AccusationMode.Means: return PlayerSolution.means;
            case AccusationMode.Motive: return PlayerSolution.motive;
        }
        return null;
    }

    /// <summary>
    /// A category has a part for each of the suspect's accusation lines of it.
    /// </summary>
    private int PartCount(RecordableActor actor, AccusationMode mode)
    {
        string success = actor.GetAccusationDialogue(mode, int.MaxValue);
        int parts = 0;
        while (success != null && actor.GetAccusationDialogue(mode, parts) != success)
        {
            parts++;
        }
        return parts;
    }

    private bool SolutionComplete()
    {
        PlayerSolutionEntry[] entries = { PlayerSolution.opportunity, PlayerSolution.means, PlayerSolution.motive };
        int parts = 0;
        for (int i = 0; i < entries.Length; i++)
        {
            if (entries[i].ids.Exists(string.IsNullOrEmpty)) return false;
            parts += entries[i].ids.Count;
        }
        return parts > 0;
    }

    private void UpdateAccusationPanel()
    {
        if (ap == null || PlayerSolution == null) return;

        bool[][] correct =
        {
            PlayerSolution.opportunity.ids.ConvertAll(id => !string.IsNullOrEmpty(id)).ToArray(),
            PlayerSolution.means.ids.ConvertAll(id => !string.IsNullOrEmpty(id)).ToArray(),
            PlayerSolution.motive.ids.ConvertAll(id => !string.IsNullOrEmpty(id)).ToArray()
        };
        bool complete = SolutionComplete();
        ap.SetLayoutMode(correct[0].Length > 1 || correct[1].Length > 1 || correct[2].Length > 1, complete);
        ap.OnAccusationUpdated(correct, PlayerSolution, complete);
    }

    /// <summary>
    /// The accuse button: a complete solution makes the suspect confess; anything else goes back
    /// to the testimony.
    /// </summary>
    public void ValidateSolution()
    {
        if (!SolutionComplete())
        {
            AccusationMode = AccusationMode.Suspect;
            ResetMode();
            return;
        }
        Confess();
    }

    /// <summary>
    /// The suspect's accusation lines, then its true timeline replayed as the confession.
    /// </summary>
    private void Confess()
    {
        ttc.Activate(TutorialModule.Accusation_Complete);
        AccusationMode = AccusationMode.Finished;
        Mode = InterrogationMode.Testimony;

        List<string> lines = new List<string>();
        for (string id = dialogueActor.GetAccusationDialogue(AccusationMode.Suspect, 0); id != null; id = dialogueActor.GetAccusationDialogue(AccusationMode.Suspect, lines.Count))
        {
            lines.Add(id);
        }
        Respond(StartConfession, string.Empty, lines.ToArray());
    }

    private void StartConfession()
    {
        IsAsking = false;
        AccusationMode = AccusationMode.Finished;
        dialogueActor.scheduleController.SetFinalTimelineActive();
        ShowTestimony();
    }

    private IEnumerator EndConfession()
    {
        exorcising = true;
        EnterSanctum(true);
        yield return new WaitUntil(() => !sanctum.blockingBG.activeSelf);
        ec.StartExorcism(dialogueActor);
    }

    public void CheatAccuse()
    {
        if (dialogueActor) Confess();
    }

    public void CheatConfession()
    {
        if (dialogueActor) StartConfession();
    }
    #endregion

    #region Sanctum
    /// <summary>
    /// The witness's sanctum: its unlocked evidence shatters its rings. Entered for the exorcism,
    /// it has no way out.
    /// </summary>
    private void EnterSanctum(bool isExorcism)
    {
        TestimonyActive = false;
        rc.HideReplay();
        if (lc.sanctum) lc.sanctum.Enter(dialogueActor);
        sanctum.OnEnterSanctum(dialogueActor, kc, isExorcism);
        sanctum.Show();
    }

    public void OnleaveSanctum()
    {
        if (lc.sanctum) lc.sanctum.Leave();
        sanctum.Hide();
        ShowTestimonyPaused();
    }
    #endregion

    #region Save data
    public void OnLoadData(SavedGameData.Level level)
    {
        List<RecordableActor> actors = lc.GetAIActors();
        for (int i = 0; i < actors.Count; i++)
        {
            actors[i].GetTestimonyData().hasBeenSeen = level.GetVal(actors[i].name, level.actorTestimonySeen);
        }

        // The contradictions are applied again in their order, which merges the alibis as then.
        ContradictionsTriggered.Clear();
        string[] contradictions = level.contradictions ?? new string[0];
        for (int c = 0; c < contradictions.Length; c++)
        {
            RecordableActor actor = actors.Find(a => contradictions[c].StartsWith(a.GetID() + "_"));
            if (actor) Contradict(actor, contradictions[c].Substring(actor.GetID().Length + 1));
        }

        for (int i = 0; i < actors.Count; i++)
        {
            if (actors[i].scheduleController && actors[i].scheduleController.activeTimelineData != null)
            {
                List<ScheduleActionGroupData> items = actors[i].scheduleController.activeTimelineData.items;
                for (int j = 0; j < items.Count; j++)
                {
                    items[j].isNew = !level.GetVal(actors[i].name + "_" + items[j].id, level.actorTestimonyActionGroupSeen);
                }
            }
            EvidenceController[] evidence = actors[i].sanctumEvidence ?? new EvidenceController[0];
            for (int j = 0; j < evidence.Length; j++)
            {
                evidence[j].sanctumRoomUnlocked = level.GetVal(evidence[j].ID, level.evidenceUnlocked);
                evidence[j].sanctumRingShattered = level.GetVal(evidence[j].ID, level.evidenceShattered);
            }
        }

        solutions.Clear();
        SavedGameData.PlayerSolutionStruct[] saved = level.playerSolutions ?? new SavedGameData.PlayerSolutionStruct[0];
        for (int i = 0; i < saved.Length; i++)
        {
            solutions.Add(new PlayerSolutionData(saved[i]));
        }
    }

    public SavedGameData.Level OnSaveData(SavedGameData.Level level)
    {
        var seen = new List<SavedGameData.Level.BData>();
        var groupsSeen = new List<string>();
        var unlocked = new List<SavedGameData.Level.BData>();
        var shattered = new List<SavedGameData.Level.BData>();

        List<RecordableActor> actors = lc.GetAIActors();
        for (int i = 0; i < actors.Count; i++)
        {
            seen.Add(new SavedGameData.Level.BData { id = actors[i].name, val = actors[i].GetTestimonyData().hasBeenSeen });
            if (actors[i].scheduleController && actors[i].scheduleController.activeTimelineData != null)
            {
                List<ScheduleActionGroupData> items = actors[i].scheduleController.activeTimelineData.items;
                for (int j = 0; j < items.Count; j++)
                {
                    if (!items[j].isNew) groupsSeen.Add(actors[i].name + "_" + items[j].id);
                }
            }
            EvidenceController[] evidence = actors[i].sanctumEvidence ?? new EvidenceController[0];
            for (int j = 0; j < evidence.Length; j++)
            {
                unlocked.Add(new SavedGameData.Level.BData { id = evidence[j].ID, val = evidence[j].sanctumRoomUnlocked });
                shattered.Add(new SavedGameData.Level.BData { id = evidence[j].ID, val = evidence[j].sanctumRingShattered });
            }
        }

        level.contradictions = ContradictionsTriggered.ToArray();
        level.actorTestimonySeen = seen.ToArray();
        level.actorTestimonyActionGroupSeen = groupsSeen.ToArray();
        level.evidenceUnlocked = unlocked.ToArray();
        level.evidenceShattered = shattered.ToArray();
        level.playerSolutions = solutions.ConvertAll(s => s.ToStruct()).ToArray();
        return level;
    }
    #endregion
}
