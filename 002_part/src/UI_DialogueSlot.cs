/*
 * Drives one dialogue bubble inside the dialogue panel. Initialize wires the animator, the link
 * selector, the typewriter callback and a spacer RectTransform on the opposite side of the layout.
 * AssignData localizes and types out a line. SetVisibility and SetMode recolour the background
 * depending on contradiction state. Show moves the slot to the end of the layout, plays its reveal
 * animation and sizes the spacer a frame later. Clicks first finish the typewriter and only then
 * tell the panel to advance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using I2.Loc;
using System.Collections;
using Febucci.UI;

/// <summary>
/// This script manages the UI dialogue slot prefabs that lives within the dialogue panel.
/// Features: Show/Hide dialogue,
///           Assign data.
/// </summary>
public class UI_DialogueSlot : MonoBehaviour
{
    /// <summary>
    /// Alpha values applied by SetVisibility. The two hidden states both set the text alpha to
    /// zero.
    /// </summary>
    protected const float FULLY_VISIBLE_TEXT_ALPHA = 0.9f; // can't be white 100%, something about Unity rendering
    protected const float FULLY_VISIBLE_BG_ALPHA = 1.0f;
    protected const float HALF_VISIBLE_ALPHA = 0.5f;
    protected const float NEARLY_INVISIBLE_ALPHA = 0f;
    
    [SerializeField]
    protected TextMeshProUGUI dialogueLabel;

    [SerializeField]
    protected TMPro_TextSelector linkSelector;

    [SerializeField]
    protected CanvasGroup childCanvasGroup;

    [SerializeField]
    protected Image bg;
    [SerializeField]
    protected Image nextLineArrow;
    [SerializeField]
    protected GameObject nextLineArrowBuffer;

    /// <summary>
    /// Both colours start at half alpha. SetVisibility later overwrites their alpha.
    /// </summary>
    private Color32 contradictionColour = new Color32(255, 0, 0, 128);
    private Color32 normalColour = new Color32(255, 255, 255, 128);

    public bool isBeingContradicted = false;
    public bool showNextLineArrow = false;

    public DialogueSpeaker speaker;

    private Animator animator;
    private UI_DialoguePanel panel;

    private RectTransform rect;
    /// <summary>
    /// The spacer is owned by this slot and is toggled by Show, Reset and the hide animation event.
    /// It keeps the layout balanced on the side the slot is not on.
    /// </summary>
    private RectTransform oppositeSideBuffer; // the empty buffer on the opposite side of the dialogue box (left or right)
    private LayoutElement oppositeSideBufferLayoutElement;

    private string termID;
    private string dialogueText;
    private string knowledgeName;

    TextAnimatorPlayer textAnimatorPlayer;
    bool textAnimatorFinished = false;

    SettingsController sc;

    /// <summary>
    /// Must run before any other method, because every later call relies on the animator, rect,
    /// spacer and typewriter player set here. The TextMeshPro label is expected to carry a
    /// TextAnimatorPlayer.
    /// </summary>
    public void Initialize(UI_DialoguePanel panel, SettingsController sc, UnityAction<string, string> linkClickedAction, RectTransform buffer)
    {
        animator = this.GetComponent<Animator>();

        this.sc = sc;
        this.panel = panel;
        if (linkSelector)
        {
            linkSelector.Initialize(panel, linkClickedAction);
        }

        this.gameObject.SetActive(true);

        rect = this.GetComponent<RectTransform>();

        oppositeSideBuffer = buffer;
        oppositeSideBuffer.gameObject.SetActive(false);

        oppositeSideBufferLayoutElement = oppositeSideBuffer.GetComponent<LayoutElement>();

        textAnimatorPlayer = dialogueLabel.GetComponent<TextAnimatorPlayer>();
        // The typewriter's end event flips textAnimatorFinished. OnClick and animationFinished
        // read that flag to tell typing from waiting.
        textAnimatorPlayer.onTypeWriterEnded += OnTextAnimatorFinished;
    }

    public void Reset()
    {
        // The animator calls are skipped when the slot's object is inactive.
        if (animator.gameObject.activeSelf)
        {
            animator.SetBool("Show", false);
        }

        if (animator.gameObject.activeSelf)
        {
            animator.Play("Invisible");
        }
        oppositeSideBuffer.gameObject.SetActive(false);

        textAnimatorFinished = false;
    }

    /// <summary>
    /// Stores the raw text, term and name so OnLanguageChange can rebuild the line later.
    /// </summary>
    public void AssignData(string dialogueText, string termID, string knowledgeName, DialogueSpeaker speaker)
    {
        this.termID = termID;
        this.speaker = speaker;

        this.dialogueText = dialogueText;
        this.knowledgeName = knowledgeName;
        string translate = LocalizationManager.GetTranslation(termID);

        // Falls back to the raw dialogue text when the term has no translation.
        string currentStr = string.IsNullOrEmpty(translate) ? dialogueText : translate;

        currentStr = currentStr.Replace("%knowledgeName", knowledgeName);

        if (textAnimatorPlayer) // if we have the text animator use it
        {
            textAnimatorPlayer.ShowText(currentStr);

            // On the lowest graphics setting the text appears at once instead of being typed out.
            if (sc.GraphicsQuality == Quality.Potato)
            {
                textAnimatorPlayer.SkipTypewriter();
            }
        }
        else // just assign static text
        {
            textAnimatorFinished = true;
            dialogueLabel.SetText(currentStr);
        }

        if (linkSelector)
        {
            linkSelector.ResetTextColour();
        }

        textAnimatorFinished = false;
        isBeingContradicted = false;
    }

    /// <summary>
    /// Re-translates from the stored term, with the same %knowledgeName substitution.
    /// </summary>
    public void OnLanguageChange()
    {
        string translate = LocalizationManager.GetTranslation(termID);
        dialogueLabel.SetText((string.IsNullOrEmpty(translate) ? dialogueText : translate).Replace("%knowledgeName", knowledgeName));
    }

    /// <summary>
    /// Sets the text alpha and the background's base colour, then reapplies the current mode so the
    /// change takes effect immediately.
    /// </summary>
    public void SetVisibility(DialogueSlotVisibility visibility)
    {
        switch (visibility)
        {
            case DialogueSlotVisibility.FullyVisible:
                dialogueLabel.alpha = FULLY_VISIBLE_TEXT_ALPHA;
                normalColour = new Color(1, 1, 1, 1);
                break;
            case DialogueSlotVisibility.HalfVisible:
                dialogueLabel.alpha = NEARLY_INVISIBLE_ALPHA;
                normalColour = new Color(1, 1, 1, 0);
                break;
            case DialogueSlotVisibility.NearlyInvisible:
                dialogueLabel.alpha = NEARLY_INVISIBLE_ALPHA;
                normalColour = new Color(1, 1, 1, 0);
                break;
        }

        // Copies the new normal alpha into the contradiction colour while keeping its RGB. For a
        // fully visible slot, 1.0 becomes 255; for the hidden states, 0 becomes 0.
        contradictionColour = new Color32(contradictionColour.r, contradictionColour.g, contradictionColour.b, (byte)Mathf.RoundToInt(255 * ((Color)normalColour).a));
        SetMode(isBeingContradicted, showNextLineArrow);
    }

    /// <summary>
    /// Picks the red contradiction colour or the normal colour for the background, and records
    /// whether the next-line arrow should show, which SetVisibility replays.
    /// </summary>
    public void SetMode(bool contradictionActive, bool waitForInput)
    {
        bg.color = contradictionActive ? contradictionColour : normalColour;

        showNextLineArrow = waitForInput;
        if (nextLineArrowBuffer != null)
        {
            nextLineArrowBuffer.SetActive(waitForInput); // toggle this
        }
    }

    public void Show(bool prevSlotSameSide)
    {
        // Moves the slot to the end of its layout group so that new lines stack at the bottom.
        rect.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // Restarting from the Invisible state means that setting Show to true always plays the
        // full reveal, even if the slot was already visible.
        animator.Play("Invisible"); // try to play from blank state
        animator.SetBool("Show", true);

        StartCoroutine(UpdateBuffer(prevSlotSameSide));
    }

    /// <summary>
    /// Halves the spacer's current height, for example from 120 to 60.
    /// </summary>
    public void ReduceBuffer()
    {
        // Reduce the size of the previous buffer afterwards, so we don't have the size flicker
        float bufferSizeY = oppositeSideBuffer.sizeDelta.y;
        bufferSizeY *= 0.5f; // make it half big
        oppositeSideBufferLayoutElement.minHeight = bufferSizeY;
    }

    /// <summary>
    /// Runs after a frame delay so that rect.sizeDelta holds the slot's laid-out height rather than
    /// the value from before the rebuild.
    /// </summary>
    private IEnumerator UpdateBuffer(bool prevSlotSameSide)
    {
        yield return new WaitForSecondsRealtime(0f); // UGH, LAyout GROUPS

        oppositeSideBuffer.gameObject.SetActive(true);

        // match the buffer to the same size as the diagSlot
        float diagSlotHeight = rect.sizeDelta.y;

        oppositeSideBufferLayoutElement.minHeight = diagSlotHeight;
        // Putting the spacer after the slot places it opposite the slot, with the same height.
        oppositeSideBuffer.SetAsLastSibling();

        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }

    public void Hide()
    {
        animator.SetBool("Show", false);
    }

    /// <summary>
    /// ANIMATION EVENT
    /// </summary>
    public void OnHideAnimFinished()
    {
        oppositeSideBuffer.gameObject.SetActive(false);
    }

    /// <summary>
    /// The first click on a slot that is still typing finishes the text; a later click advances the
    /// dialogue through the panel.
    /// </summary>
    public void OnClick()
    {
        if (textAnimatorPlayer && !textAnimatorFinished)
        {
            Debug.Log("Skipping type writer");
            textAnimatorPlayer.SkipTypewriter();
            return;
        }

        panel.OnDialogueSlotClicked();
    }

    /// <summary>
    /// Slots without a typewriter count as finished, so callers never wait on them.
    /// </summary>
    public bool animationFinished
    {
        get
        {
            if (!textAnimatorPlayer)
            {
                return true;
            }

            return textAnimatorFinished;
        }
    }

    public void SkipAnimation()
    {
        if (textAnimatorPlayer)
        {
            textAnimatorPlayer.SkipTypewriter();
        }
    }

    public void OnTextAnimatorFinished()
    {
        textAnimatorFinished = true;
    }
}
