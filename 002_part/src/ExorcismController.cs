using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Handles the daemon exorcism ("boss-battle") process as a macro-overlay, where the player watches the exorcism from afar at reduced size.
/// Conversations during the exorcism are represented as dialogue through the standard dialogue-system, however, with a different user and NPC portrait.
/// </summary>
public class ExorcismController : MonoBehaviour
{
    public bool exorcismActive { get; protected set; }

    private LevelController lv; // Reference to level Controller
    private DialogueController dc; // Reference to Dialogue Controller
    private KnowledgeController kc; // Reference to Knowledge Controller
    private SceneController sc;
    private UI_ExorcismPanel ep; // Reference to exorcism panel
    private UI_DialoguePanel dp; // Reference to dialogue panel
    private UI_InvestigationPanel ip; // Reference to investigation panel
    private UI_SanctumPanel sp; // Reference to sanctum panel
    private UI_NotificationBannerPanel nb; // Reference to notification banner panel
    private UI_PortraitPanel portraitPanel; // Reference to portrait panel
    private ContradictionPanel contradictionPanel; // Reference to contradiction panel
    private UI_DaemonologiePanel daemonolgiePanel; // Reference to daemonolgie panel

    private bool exorcismSuccess; // If the correct daemon has been chosen

    [SerializeField]
    private bool debug; // Debug helper active

    private UnityAction triggerOutroSnapshot;
    private UnityAction loadNextLevel;
    private UnityAction showEnding; // Called when last level is completed

    public void Initialize(GameManager gm, UIManager um)
    {
        lv = gm.levelController;
        dc = gm.dialogueController;
        kc = gm.knowledgeController;
        sc = gm.sceneController;
        ep = um.GetComponentInChildren<UI_ExorcismPanel>(true);
        if (!ip) ip = um.GetPanel(PanelGroupType.HUD, "investigation") as UI_InvestigationPanel;
        if (!sp) sp = um.sanctumPanel;
        if (!contradictionPanel) contradictionPanel = um.GetPanel(PanelGroupType.HUD, "contradiction") as ContradictionPanel;
        if (!portraitPanel) portraitPanel = um.GetPanel(PanelGroupType.HUD, "portrait") as UI_PortraitPanel;
        if (!nb) nb = um.GetPanel(PanelGroupType.HUD, "notificationBanner") as UI_NotificationBannerPanel;
        if (!dp) dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        if (!daemonolgiePanel) daemonolgiePanel = um.GetPanel(PanelGroupType.HUD, "daemonologie") as UI_DaemonologiePanel;

        loadNextLevel = gm.LoadNextLevel;
        showEnding = um.ShowEnding;
        triggerOutroSnapshot = gm.audioController.TriggerOutroSnapshot;
    }

    /// <summary>
    /// Reinitializes panels that were disabled at the end of an exorcism
    /// </summary>
    public void ReInitialize()
    {
        // Clears both flags so ChooseDaemon and StartExorcism accept input again after a level or
        // title-screen reload.
        exorcismSuccess = exorcismActive = false;
        ep.gameObject.SetActive(true);
        ep.OnInit();
        sp.gameObject.SetActive(true);
        ip.gameObject.SetActive(true);
        portraitPanel.gameObject.SetActive(true);
        contradictionPanel.gameObject.SetActive(true);
        nb.gameObject.SetActive(true);
        daemonolgiePanel.Initialize();
    }

    public void OnLanguageChange()
    {
        if (daemonolgiePanel) daemonolgiePanel.OnLanguageChange();
    }

    /// <summary>
    /// Enters exorcism
    /// </summary>
    /// <param name="actor">Actor that you'll exorcise</param>
    public void StartExorcism(RecordableActor actor)
    {
        // Guards against a second call while an exorcism is running, since each call would start
        // another entry coroutine and hide the panels again. The flag is cleared only in
        // ReInitialize.
        if (exorcismActive) return; // Called multiple times
        exorcismActive = true;
        StartCoroutine(OnEnterExorcism(actor));
    }

    /// <summary>
    /// Initializing routine of exorcism
    /// Called after the exorcism macro panel is open (as to seem responssive to player input)
    /// Fades to black, and then cuts to a less detailed, distant view of the witness where the exorcism happens
    /// </summary>
    private IEnumerator OnEnterExorcism(RecordableActor actor)
    {
        ep.OnEnterExorcism(actor); // We show exorcism panel
        lv.GetCamera().enabled = false;
        sp.gameObject.SetActive(false);
        dp.Hide();
        dp.SetPositionForExorcism(); // Set dialogue panel position (top relative to the witness)
        ip.gameObject.SetActive(false);
        portraitPanel.gameObject.SetActive(false);
        contradictionPanel.gameObject.SetActive(false);
        nb.gameObject.SetActive(false);
        ip.Hide();
        // The portrait animator must be active, enabled and have "Show" set before the intro
        // dialogue is queued, so the dialogue never appears over a panel that is still opening.
        yield return new WaitUntil(() => ep.adaPortrait.gameObject.activeSelf && ep.adaPortrait.enabled && ep.adaPortrait.GetBool("Show")); // Wait until the exorcism panel has been open

        // Start an "intro" dialog with Ada about what we're going to do and why
        dc.Clear();
        // The daemon actor's dialogues are initialized here before any exorcism node is looked up.
        // Every later GetNode call in this class depends on this having run first.
        lv.daemonActor.dialogues.Initialize(lv.daemonActor.id);
        // When the intro dialogue finishes, OnEnterDaemonology is called, which opens the daemon
        // list.
        dc.EnqueueDialogueForExorcism(lv.daemonActor.dialogues.dialogueGraph.GetNode(lv.daemonActor.ExorcismIntroDialogueID), OnEnterDaemonology);
        dp.ShowOnExorcism(); // Show dialogue panel in position selected on the beginning of exorcism
    }

    /// <summary>
    /// Starts the daemonology box routine
    /// </summary>
    private void OnEnterDaemonology()
    {
        StartCoroutine(_OnEnterDaemonology());
    }

    private IEnumerator _OnEnterDaemonology()
    {
        ep.OnEnterDaemonology(); // Enter Daemonology Panel without dialogue
        // Waits until the panel reports that the daemonology view can open, then shows the list
        // and hides the dialogue box.
        yield return new WaitUntil(() => ep.OpenDaemonology());
        daemonolgiePanel.Show(); // We show the list of daemons
        daemonolgiePanel.OnExorcism(); // Exorcism mode
        dp.Hide(); // We hide the dialogue panel from view
    }

    /// <summary>
    /// Starts the routine for after the exorcism
    /// </summary>
    private void OnExorcismEnded()
    {
        StartCoroutine(_OnExorcismEnded());
    }

    private IEnumerator _OnExorcismEnded()
    {
        ep.OnExorcismEnded();
        dp.Hide();
        // The outro dialogue is held back until the exorcism panel signals that its ending
        // sequence is ready.
        yield return new WaitUntil(() => ep.ReadyForOutro()); // Wait until a signal is given

        // Start an "outro" dialog for case closing
        dp.SetWitnessDialoguePositionForExorcism(); // Set dialogue panel back into the same position as in the start of the exorcism
        dc.Clear();
        // The dialogue graph was already initialized on entry, so the outro node is read from it
        // without initializing again. Finishing this dialogue calls OnExitExorcism.
        dc.EnqueueDialogueForExorcism(lv.daemonActor.dialogues.dialogueGraph.GetNode(lv.daemonActor.ExorcismOutroDialogueID), OnExitExorcism);
        dp.ShowOnExorcism(); // Show dialogue panel in position selected on the end of exorcism
    }

    /// <summary>
    /// Handles display logic after the outro dialogue has ended
    /// </summary>
    private void OnExitExorcism()
    {
        // The portrait and investigation panels were disabled on entry and are restored here,
        // before the exorcism panel is shut down on the next frame.
        portraitPanel.gameObject.SetActive(true);
        portraitPanel.Show();
        ip.gameObject.SetActive(true);
        StartCoroutine(DelayedOnExitExorcim());
    }

    private IEnumerator DelayedOnExitExorcim()
    {
        // Waits one frame so the panels enabled in OnExitExorcism are active before the exorcism
        // panel is switched off.
        yield return new WaitForEndOfFrame();
        ep.OnExitExorcism(); // ExorcismPanel OnExitExorcism
        ep.gameObject.SetActive(false);

        // Check if this is the last case
        if (GameManager.CurrentLevelName == "Cathedral Case Ending")
        {
            // On the final case the ending is shown in place of the case-outro dialogue and the
            // next-level load.
            showEnding();
        }
        else
        {
            // Loading the next level is passed as the completion callback, so it runs only after
            // the case-outro dialogue ends.
            dc.StartDialogue("Event", "Event_CaseOutro", string.Empty, loadNextLevel, false);
            dp.SetPositionForDialogue();
            ip.ShowWithCover();
            triggerOutroSnapshot();
        }
    }

    /// <summary>
    /// Triggered when a daemon is selected in Daemonology panel
    /// </summary>
    /// <param name="id">Daemon ID</param>
    public void ChooseDaemon(string id)
    {
        // Once the correct daemon has been chosen, further selections are ignored until
        // ReInitialize clears the flag.
        if (exorcismSuccess) return; // Early Exit
        dc.Clear();
        // Choosing knowledge that is not a daemon plays the wrong-type dialogue. When it ends, the
        // dialogue box is hidden and the daemon list reopens for another attempt.
        if (kc.GetKnowledge(id).type != KnowledgeType.Daemon)
        {
            dc.EnqueueDialogueForExorcism(lv.daemonActor.dialogues.dialogueGraph.GetNode(lv.daemonActor.ExorcismWrongTypeDialogueID), dp.Hide, 
                string.Empty, daemonolgiePanel.ShowForExorcism);
        } else
        {
            // The attempt dialogue is queued before the success or failure dialogue, so the
            // attempt line always plays first.
            dc.EnqueueDialogueForExorcism(lv.daemonActor.dialogues.dialogueGraph.GetNode(lv.daemonActor.ExorcismAttemptDialogueID), null, id, null);
            if (id == lv.daemonActor.id)
            {
                exorcismSuccess = true;
                ep.OnExorcismSuccess(lv.daemonActor);
                // The success dialogue is queued with a delay so the attempt dialogue and the
                // success effect can play first.
                StartCoroutine(EnqueueExorcismSuccessDialogueAfterDelay(id));
            } else
            {
                // On a wrong daemon, the failure dialogue is queued after the attempt line and
                // ends by reopening the daemon list, so the player can retry as often as needed.
                dc.EnqueueDialogueForExorcism(lv.daemonActor.dialogues.dialogueGraph.GetNode(lv.daemonActor.ExorcismFailureDialogueID), dp.Hide,
                     string.Empty, daemonolgiePanel.ShowForExorcism);
                ep.OnExorcismFail();
            }
        }
        daemonolgiePanel.Hide(); // We hide the list of daemons
        dp.ShowOnExorcism(); // We place the dialog box in Ada's position during exorcism
    }

    /// <summary>
    /// Enqueues the success dialogue after a short delay
    /// </summary>
    /// <param name="id">Daemon ID</param>
    private IEnumerator EnqueueExorcismSuccessDialogueAfterDelay(string id)
    {
        // A fixed 2-second scaled-time delay. It stalls while Time.timeScale is 0, so pausing also
        // holds back the success dialogue.
        yield return new WaitForSeconds(2);
        // Finishing the success dialogue calls OnExorcismEnded, which starts the outro.
        dc.EnqueueDialogueForExorcism(lv.daemonActor.dialogues.dialogueGraph.GetNode(lv.daemonActor.ExorcismSuccessDialogueID), OnExorcismEnded,
             id, null);
        dp.UpdateSlotsForExorcismSuccess();
    }
}
