/*
 * Shows a short topic banner with an optional description. By default it closes itself after five
 * seconds. Each Show cancels any pending auto-hide before deciding whether to start a new one, so
 * a later topic is not closed early by an earlier timer. A manual Hide also cancels the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;
using I2.Loc;

public class UI_DialogueTopicPanel : BasePanel
{
    [SerializeField]
    protected TextMeshProUGUI topicText;

    [SerializeField]
    protected TextMeshProUGUI descText;

    protected Coroutine hideCoroutine;

    /// <summary>
    /// Passing false for hideAfterDelay keeps the banner up until Hide is called, and it also
    /// cancels a timer left running by an earlier Show.
    /// </summary>
    public void Show(string topic, string desc = "", bool hideAfterDelay = true)
    {
        if (topicText)
        {
            topicText.text = topic;
        }

        if (descText)
        {
            descText.text = desc;
        }

        base.Show();

        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }

        if (hideAfterDelay)
        {
            hideCoroutine = StartCoroutine(HideAfterDelay());
        }
    }

    public override void Hide()
    {
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        base.Hide();
    }

    protected IEnumerator HideAfterDelay()
    {
        // Uses real time, so the five-second delay is not affected by the game's time scale.
        yield return new WaitForSecondsRealtime(5f);
        Hide();
    }

    /// <summary>
    /// Forces the panel hidden.
    /// </summary>
    public void ReinitilizeData()
    {
        ForceVisibility(false);
    }
}
