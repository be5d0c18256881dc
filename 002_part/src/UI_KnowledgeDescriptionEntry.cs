/*
 * Shows one row in the knowledge description list. The row can hold a localized description or a
 * dialogue line attributed to an actor. It also carries a selection box and an optional
 * notification badge. The owning panel creates each row with its position index. When a row is
 * selected, it reports that index to the panel, which deselects every other row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class UI_KnowledgeDescriptionEntry : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI text;

    [SerializeField]
    Image selectionBox;
    [SerializeField]
    RectTransform selectionDecorationParent;
    [SerializeField]
    UI_NotificationBadge badge;

    UI_KnowledgeDescriptionPanel panel;
    int index;

    string defaultStr;
    string termID;

    public void Initialize(UI_KnowledgeDescriptionPanel panel, int index)
    {
        this.panel = panel;
        this.index = index;

        if (badge)
        {
            badge.Initialize();
        }
    }

    /// <summary>
    /// Writes the actor's name in bold followed by the node's first line, and shows the badge. A
    /// null actor or node only logs a message and leaves the row as it was.
    /// </summary>
    public void AssignDialogueNode(BaseActor actor, DialogueNode node)
    {
        if (actor == null)
        {
            Debug.Log("Failed assign actor! Actor is null!");
            return;
        }

        if (node == null)
        {
            Debug.Log("Failed assign node! Node is null!");
            return;
        }

        text.text = "<b>" + actor.name + ":</b> " + node.lines[0].text;

        badge.OnShowBadge();
    }

    /// <summary>
    /// Stores the fallback text and term so OnLanguageChange can translate again without the
    /// caller.
    /// </summary>
    public void AssignString(string str, string termID)
    {
        defaultStr = str;
        this.termID = termID;
        string translate = LocalizationManager.GetTranslation(termID);
        text.text = string.IsNullOrEmpty(translate) ? defaultStr : translate;
    }

    public void OnLanguageChange()
    {
        string translate = LocalizationManager.GetTranslation(termID);
        text.text = string.IsNullOrEmpty(translate) ? defaultStr : translate;
    }

    /// <summary>
    /// The panel deselects every row except this index, so this row stays selected and then turns
    /// its own box on. Selecting a row also clears its badge.
    /// </summary>
    public void OnSelect()
    {
        panel.OnElementSelected(index);

        selectionBox.enabled = true;
        if (selectionDecorationParent)
        {
            selectionDecorationParent.gameObject.SetActive(true);
        }

        if (badge)
        {
            badge.OnHideBadge();
        }
    }

    public void OnDeselect()
    {
        selectionBox.enabled = false;
        if (selectionDecorationParent)
        {
            selectionDecorationParent.gameObject.SetActive(false);
        }
    }

    public void HideBadge()
    {
        if (badge)
        {
            badge.OnHideBadge();
        }
    }
}
