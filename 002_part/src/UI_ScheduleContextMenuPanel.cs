/*
 * Shows a context menu for a schedule action group at the mouse position, together with an
 * input-cancelling overlay. Paste options are enabled from the group that the schedule panel holds
 * as copied. Each button forwards a copy or a paste mode to the target group, then hides the menu
 * and overlay. AssignReferences must run before Show, since Show reads the panel.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_ScheduleContextMenuPanel : BasePanel
{
    #region Attributes

    [SerializeField]
    protected RectTransform buttonParent = null;
    [SerializeField]
    protected GameObject inputCanceller = null;
    [SerializeField]
    protected GameObject pasteTimeButton = null;
    [SerializeField]
    protected GameObject pasteContentButton = null;
    [SerializeField]
    protected GameObject pasteSameLengthButton = null;
    [SerializeField]
    protected GameObject pasteExactTimeButton = null;
    [SerializeField]
    protected GameObject pasteExactTimeAndSnapshotButton = null;

    private UI_ScheduleActionGroup target = null;
    private UI_SchedulePanel panel = null;

    #endregion Attributes

    #region Methods

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);

        panel = uiManager.GetPanel(PanelGroupType.Editing, "schedule") as UI_SchedulePanel;
    }

    public void Show(UI_ScheduleActionGroup target)
    {
        this.target = target;

        // Position
        rect.anchoredPosition = Chronosight.Util.ConvertPosition(Input.mousePosition);

        base.Show();

        inputCanceller.gameObject.SetActive(true);

        // Update paste buttons
        bool selectedGroupIsStart = (target.data.id == "Start");
        bool hasCopiedGroup = (panel.originalGroup != null) && !string.IsNullOrEmpty(panel.originalGroup.id);
        bool copiedGroupIsStart = (panel.originalGroup != null) && (panel.originalGroup.id == "Start");

        pasteTimeButton.SetActive(hasCopiedGroup);
        pasteContentButton.SetActive(hasCopiedGroup);
        // && binds tighter than ||, so this reads (copied group exists and target is not Start) or
        // copied group is Start. For example, a Start target with a non-Start copied group hides
        // the button, while a copied Start group shows it for any target.
        pasteSameLengthButton.SetActive(hasCopiedGroup && !selectedGroupIsStart || copiedGroupIsStart);
        pasteExactTimeButton.SetActive(hasCopiedGroup && !selectedGroupIsStart || copiedGroupIsStart);
        pasteExactTimeAndSnapshotButton.SetActive(hasCopiedGroup && !selectedGroupIsStart || copiedGroupIsStart);
    }
    public override void Hide()
    {
        base.Hide();

        // Each handler below calls Hide after forwarding, so the overlay goes away with the menu.
        inputCanceller.gameObject.SetActive(false);
    }

    #endregion Methods

    #region Event Listeners

    public void OnCopy()
    {
        target.OnCopy();

        Hide();
    }
    public void OnPaste()
    {
        target.OnPaste(SchedulePasteMode.ContentOnly);

        Hide();
    }
    public void OnPasteTimeOnly()
    {
        target.OnPaste(SchedulePasteMode.TimeOnly);

        Hide();
    }

    public void OnPasteSameLength()
    {
        target.OnPaste(SchedulePasteMode.SameLength);

        Hide();
    }

    public void OnPasteExactTime()
    {
        target.OnPaste(SchedulePasteMode.ExactTime);

        Hide();
    }

    public void OnPasteExactTimeAndSnapshot()
    {
        target.OnPaste(SchedulePasteMode.ExactTimeAndSnapshot);

        Hide();
    }
    #endregion Event Listeners

}
