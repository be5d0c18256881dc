/*
 * Evidence investigation screen that tracks the current tab by name and keeps three evidence tab
 * buttons, the knowledge panel and related HUD panels in step. AssignReferences fetches the
 * knowledge, description, cover and daemonology panels from the UIManager and must run before
 * Show, Hide or any tab call. Tab changes go through SetTabActive, which highlights the matching
 * tab, stores the name, shows this panel if needed and forwards the name to the knowledge panel.
 */
using Data;
using UnityEngine;

public class UI_InvestigationPanel : BasePanel
{
    [SerializeField]
    private UI_Tab evidenceCharacterTab = null;

    [SerializeField]
    private UI_Tab evidencePhysicalTab = null;

    [SerializeField]
    private UI_Tab evidencePsychologicalTab = null;

    private UI_KnowledgePanel knowledgePanel;

    private UI_KnowledgeDescriptionPanel knowledgeDescriptionPanel;

    private UI_DaemonologiePanel daemonolgiePanel;

    private BasePanel investigationCoverPanel;

    private string curTabName = string.Empty;

    public override void Initialize()
    {
        base.Initialize();

        evidenceCharacterTab.Initialize();
        evidencePhysicalTab.Initialize();
        evidencePsychologicalTab.Initialize();

        // Default tab, applied on the next Show.
        curTabName = "Character";
    }

    public void ReinitilizeData()
    {
        knowledgeDescriptionPanel.ReinitilizeData();
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        knowledgePanel = uiManager.GetPanel(PanelGroupType.HUD, "knowledge") as UI_KnowledgePanel;
        knowledgeDescriptionPanel = uiManager.GetPanel(PanelGroupType.HUD, "knowledgeDescription") as UI_KnowledgeDescriptionPanel;
        investigationCoverPanel = uiManager.GetPanel(PanelGroupType.HUD, "investigationCover");
        daemonolgiePanel = uiManager.GetPanel(PanelGroupType.HUD, "daemonologie") as UI_DaemonologiePanel;
        // The daemonology panel receives its tutorial and exorcism controllers here.
        daemonolgiePanel.AssignReference(gm.tutorialController, gm.exorcismController);
    }

    #region Override Methods
    public override void Show()
    {
        base.Show();
        // Show and SetTabActive call each other; the isVisible check in SetTabActive ends the
        // chain once the panel counts as visible.
        SetTabActive(curTabName);
    }

    public void ShowWithCover()
    {
        investigationCoverPanel.ForceVisibility(true);
        Show();
    }

    public void ForceShowCover()
    {
        investigationCoverPanel.ForceVisibility(true);
    }

    public void ForceHideCover()
    {
        investigationCoverPanel.ForceVisibility(false);
    }

    public override void Hide()
    {
        base.Hide();

        daemonolgiePanel.Hide();

        if (knowledgeDescriptionPanel)
            knowledgeDescriptionPanel.Hide();
    }
    #endregion

    public string ActiveTab => curTabName;

    public void SetTabActive(string nextTabName)
    {
        // At most one tab turns on; any other name, such as Timeline, turns all three off yet is
        // still stored and sent to the knowledge panel.
        evidenceCharacterTab.SetTabActive(nextTabName == "Character");
        evidencePhysicalTab.SetTabActive(nextTabName == "Physical");
        evidencePsychologicalTab.SetTabActive(nextTabName == "Psychological");

        curTabName = nextTabName;

        if (!isVisible)
            Show();

        knowledgePanel.Show();
        knowledgePanel.SetTabActive(nextTabName);
    }

    public void OnKnowledgeSelected(KnowledgeData kd)
    {
        knowledgePanel.OnShowDetailedPanel();
        knowledgeDescriptionPanel.Show(kd);
    }

    public void SetTimelineTabActive()
    {
        SetTabActive("Timeline");
    }

    public void SetEvidenceTabActive()
    {
        SetTabActive("Character");
    }

    public void SetCharacterSubTabActive()
    {
        SetTabActive("Character");
    }

    public void SetPhysicalSubTabActive()
    {
        SetTabActive("Physical");
    }

    public void SetPsychologicalSubTabActive()
    {
        SetTabActive("Psychological");
    }

    public void NavigateToData(string nextDataID)
    {
        // Navigation is ignored while a non-evidence tab such as Timeline is active.
        if (curTabName == "Character" ||
            curTabName == "Physical" ||
            curTabName == "Psychological")
            knowledgePanel.NavigateToNode(nextDataID);
    }

    public Vector3 GetNodeRect(string id)
    {
        return knowledgePanel.GetNodeRect(id);
    }
}
