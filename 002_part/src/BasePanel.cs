/*
 * A named UI group whose show and hide requests go through the UI manager, which may refuse them.
 * Its tooltip calls are forwarded to that same manager.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup), typeof(Animator))]
public class BasePanel : BaseUIGroup
{
    [SerializeField] protected string id; 
    public string ID { get { return id; } }

    public override void Initialize()
    {
        base.Initialize();
        // Falls back to the GameObject name, so ID lookups still match a panel whose ID was left
        // empty.
        if (string.IsNullOrEmpty(id)) id = name;
    }

    public override void Show()
    {
        if (uiManager.OnPanelShown(this))
            base.Show();
    }

    public override void Hide()
    {
        if (uiManager.OnPanelHidden(this))
            base.Hide();
    }

    public virtual void OnTooltipTriggered(string id, Vector2 pos, Vector2 pivot)
    {
        uiManager.ShowTooltip(id, pos, pivot); 
    }

    public virtual void OnTooltipHidden()
    {
        uiManager.HideTooltip(); 
    }

    public void ForceTooltipText(string text)
    {
        uiManager.ForceTooltipText(text);
    }
}
