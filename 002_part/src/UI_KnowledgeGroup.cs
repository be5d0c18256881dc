/*
 * Manages a collapsible knowledge group. Whenever it is shown, hidden or initialized, it rotates
 * the toggle arrow and tells the schedule panel how much width the group now takes, so the
 * schedule can resize into the space that is left.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_KnowledgeGroup : BasePanelGroup
{
    [SerializeField]
    protected Button toggle;

    [SerializeField]
    protected Image arrow;

    UI_SchedulePanel schedulePanel;

    public override void Initialize()
    {
        base.Initialize();
        UpdateUIState();
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);

        schedulePanel = uiManager.GetPanel(PanelGroupType.HUD, "schedule") as UI_SchedulePanel;
    }

    public override void Show()
    {
        base.Show();
        UpdateUIState();
    }

    public override void Hide()
    {
        base.Hide();
        UpdateUIState();
    }

    /// <summary>
    /// When hidden, the schedule is resized with 0 width taken and the arrow is set to 0°. When
    /// visible, the group's width is passed and the arrow turns to 270°.
    /// </summary>
    private void UpdateUIState()
    {
        // arrow direction
        if (!isVisible)
        {
            if (schedulePanel)
            {
                schedulePanel.ResizeToFitRemainingSpace(0);
            }

            arrow.rectTransform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else
        {
            if (schedulePanel)
            {
                schedulePanel.ResizeToFitRemainingSpace(rect.sizeDelta.x);
            }

            arrow.rectTransform.localEulerAngles = new Vector3(0, 0, 270);
        }
    }
}
