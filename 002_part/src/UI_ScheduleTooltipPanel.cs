/*
 * Tooltip variant with its own title text; Show pins the vertical position to 192 whatever y is
 * passed, and AssignTooltipText updates both texts without moving or showing it.
 */
using TMPro;
using UnityEngine;

public class UI_ScheduleTooltipPanel : UI_TooltipPanel
{
    [SerializeField]
    protected TextMeshProUGUI titleText;

    public void Show(string titleText, string bodyText, Vector2 pos, Vector2 pivot)
    {
        pos.y = 192f;

        this.titleText.text = titleText;

        base.Show(bodyText, pos, pivot);
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void AssignTooltipText(string titleText, string bodyText)
    {
        this.titleText.text = titleText;
        mainText.text = bodyText;
    }
}
