/*
 * Shows a tooltip through a BasePanel while the pointer is over this element and hides it when the
 * pointer leaves. Initialize stores the text id, the tooltip type and the RectTransform, and must
 * run before the first pointer enter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Handles the Tooltip functionalities of an item.
/// </summary>
public class UI_TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region VARIABLES

    protected string id;

    [SerializeField] protected BasePanel panel;

    protected RectTransform rect;

    [SerializeField] protected Vector2 offset;
    [SerializeField] protected Vector2 pivot;

    private TooltipType type;

    #endregion
    #region FUNCTIONS
    public void Initialize(string id, BasePanel panel, TooltipType type)
    {
        this.id = id;
        this.type = type;

        // A null panel argument keeps the panel set in the inspector.
        if (panel != null)
            this.panel = panel;

        if (rect == null)
            rect = GetComponent<RectTransform>();
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // The position is this element's RectTransform position converted with the canvas camera,
        // then shifted by offset; pivot is passed through unchanged.
        Vector2 tooltipPos = Chronosight.Util.ConvertPosition(UIManager.canvas.worldCamera, this.rect.position) + offset;
        
        switch (type)
        {
            case TooltipType.Knowledge:
                string translation = LocalizationManager.GetTranslation(id);
                // Knowledge ids are localization keys, and if the lookup gives null or empty text
                // the raw key is shown instead.
                panel.OnTooltipTriggered(string.IsNullOrEmpty(translation) ? id : translation, tooltipPos, pivot);
                break;
            // ActionGroup and Generic show the id text as it is, and any other type shows nothing.
            case TooltipType.ActionGroup:
                panel.OnTooltipTriggered(id, tooltipPos, pivot);
                break;
            case TooltipType.Generic:
                panel.OnTooltipTriggered(id, tooltipPos, pivot);
                break;
            default: break;
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        panel.OnTooltipHidden();
    }

    public void OnLanguageChange()
    {
        // Only Knowledge tooltips are translated again; the others keep their text.
        switch (type)
        {
            case TooltipType.Knowledge:
                string translation = LocalizationManager.GetTranslation(id);
                if (panel != null)
                    panel.ForceTooltipText(string.IsNullOrEmpty(translation) ? id : translation);
                break;
            default: break;
        }
    }
    #endregion
}
