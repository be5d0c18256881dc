/*
 * Shows a message with a title, a body and one button per action pair, each pair holding a label
 * and a click handler. Buttons are pooled in a list that only grows. Buttons not needed for the
 * current call are hidden rather than destroyed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A panel that show up with title and content. Having different action buttons utilizing generic Tuple
/// </summary>
public class MessagePanel : BasePanel
{
    /// <summary>
    /// Pool of instantiated buttons reused across calls. While the panel is shown, button i belongs
    /// to actions[i].
    /// </summary>
    private readonly List<Button> buttons = new List<Button>();

    [SerializeField]
    private TextMeshProUGUI messageTitleText;

    [SerializeField]
    private TextMeshProUGUI messageContentText;

    [SerializeField]
    private Button buttonTemplate;

    [SerializeField]
    private RectTransform buttonParent;

    public void ShowPanel(string messageTitle, string messageContent, params Tuple<string, UnityAction>[] actions)
    {
        Show();
        messageTitleText.text = messageTitle;
        messageContentText.text = messageContent;

        // Add additional buttons if necessary
        for (int i = buttons.Count; i < actions.Length; ++i)
        {
            // Grows the pool just enough. With 2 pooled buttons and 4 actions, two are
            // instantiated; with 5 actions and 5 buttons, none are.
            buttons.Add(Instantiate(buttonTemplate, buttonParent).GetComponent<Button>());
        }

        for (int i = 0; i < buttons.Count; ++i)
        {
            // Cleared first so a reused button doesn't also fire a handler left from an earlier
            // call.
            buttons[i].onClick.RemoveAllListeners();
            if (i < actions.Length)
            {
                buttons[i].gameObject.SetActive(true);
                // A null handler makes the button just close the panel.
                if (actions[i].value2 == null)
                {
                    buttons[i].onClick.AddListener(Hide);
                }
                else
                {
                    buttons[i].onClick.AddListener(actions[i].value2);
                }
                buttons[i].GetComponentInChildren<Text>().text = actions[i].value1;
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }
    }
}
