/*
 * Displays one tutorial line in a dialogue box, optionally typing it out with a text animator. A
 * continue request either skips the typing or calls the callback supplied with the line.
 * Initialize must run before UpdateDialogue, since it fetches the hover button, rect and settings
 * that UpdateDialogue uses.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Febucci.UI;

public class UI_TutorialDialogueSlot : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image arrow;
    [SerializeField] TextAnimatorPlayer textAnimatorPlayer;
    private bool textAnimatorPlayerFinished;

    private UnityAction continueDialogue;
    private UI_HoverButton _hoverButton; 
    private RectTransform rect;
    private SettingsController sc;

    private void Awake()
    {
    }
    public void Initialize(SettingsController sc)
    {
        if (textAnimatorPlayer) textAnimatorPlayer.onTypeWriterEnded += OnTextAnimatorPlayerFinished;
        _hoverButton = GetComponent<UI_HoverButton>();
        rect = GetComponent<RectTransform>();
        this.sc = sc;
    }

    /// <summary>
    /// Called by TutorialBox dialogue process to display the dialogue text in a dialogue box
    /// </summary>
    public void UpdateDialogue(string dialogueLine, bool end, UnityAction continueDialogue)
    {
        if (textAnimatorPlayer)
        {
            textAnimatorPlayer.ShowText(dialogueLine);
            textAnimatorPlayerFinished = false;

            // On low graphics quality the typewriter is skipped so the line appears at once.
            if (sc.GraphicsQuality == Quality.Low)
            {
                textAnimatorPlayer.SkipTypewriter();
            }
        }

        // End lines hide the continue arrow and disable hover, but the supplied callback is still
        // stored.
        arrow.enabled = !end;
        _hoverButton.enabled = !end; 
        this.continueDialogue = continueDialogue;
        // Forces an immediate layout rebuild so the box resizes to the new text on this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }

    /// <summary>
    /// Assigned to onTypewriterEnded of TextAnimatorPlayer
    /// </summary>
    public void OnTextAnimatorPlayerFinished()
    {
        textAnimatorPlayerFinished = true;
    }

    /// <summary>
    /// While text is still typing, a first continue only finishes it and a second continue calls
    /// the callback. Without an animator, every continue calls the callback directly.
    /// </summary>
    public void ContinueDialogue()
    {
        if (!gameObject.activeSelf) return;
        // Text is still typing
        if (textAnimatorPlayer && !textAnimatorPlayerFinished)
        {
            textAnimatorPlayer.SkipTypewriter();
        }
        // Move to the next dialogue box
        else
        {
            if (continueDialogue != null) continueDialogue();
        }
    }
}
