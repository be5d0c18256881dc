/*
 * Fills the panel that describes one knowledge item, using localized name and description text. It
 * also repositions the panel and shows the ask and present buttons depending on interrogation
 * state. Show(kd) stores the item, and UpdateUIState and AssignData then fill the name, the image
 * and the description rows. The row list only grows: new rows are instantiated from a template
 * when an item has more elements than there are rows, and surplus rows are hidden. Each row
 * reports selection back through OnElementSelected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using DarkTonic.MasterAudio;

public class UI_KnowledgeDescriptionPanel : BasePanel
{
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI descText;

    [SerializeField]
    private UI_KnowledgeDescriptionEntry entryTemplate;
    [SerializeField]
    private RectTransform contentParent;

    [SerializeField]
    private Image imageEntry;

    [SerializeField]
    private Button askButton;
    [SerializeField]
    private Button presentButton;

    private KnowledgeData kd;
    /// <summary>
    /// Row i always has index i, because AddNewEntry passes the list count before adding.
    /// </summary>
    private readonly List<UI_KnowledgeDescriptionEntry> entryList = new List<UI_KnowledgeDescriptionEntry>();

    InterrogationController interrogationController;
    DialogueController dialogueController;
    LevelController levelController;
    UI_NotificationBannerPanel notificationPanel;
    UI_DialoguePanel dialoguePanel;

    int elementIndex = 0;
    /// <summary>
    /// Anchored y positions. In accusation mode the panel sits lower (550) than in normal mode
    /// (630).
    /// </summary>
    const float NORMAL_MODE_YPOS = 630f;
    const float ACCUSATION_MODE_YPOS = 550f;

    Transform _transform;

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        this.interrogationController = gm.interrogationController;
        this.dialogueController = gm.dialogueController;
        this.levelController = gm.levelController;

        // Both lookups can yield null. dialoguePanel is checked before the buttons are updated.
        notificationPanel = uiManager.GetPanel(PanelGroupType.HUD, "notificationBanner") as UI_NotificationBannerPanel;
        dialoguePanel = uiManager.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;

        _transform = this.transform;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Creates one row up front so the list is never empty.
        AddNewEntry();
        UpdateUIState();
    }

    public void ReinitilizeData()
    {
        kd = null;
    }

    /// <summary>
    /// Hides the notification banner while this panel is open.
    /// </summary>
    public void Show(KnowledgeData kd)
    {
        this.kd = kd;
        Show();

        notificationPanel.Hide();
    }

    public override void Show()
    {
        base.Show();
        // Selecting element 0 deselects every row except the first one.
        if (kd != null)
        {
            OnElementSelected(0);
        }
        
        UpdateUIState();
    }

    public override void Hide()
    {
        base.Hide();
        MasterAudio.FireCustomEvent("KnowledgeDescriptionPanel_Hide", _transform, true);
    }

    public void UpdateUIState()
    {
        // With no item, only the name is cleared. The early return skips repositioning and the
        // button updates.
        if (kd == null)
        {
            nameText.text = "";
            return;
        }

        // The name falls back from the translation to longName and then to name, and is
        // uppercased. For example, an untranslated item with no longName called "clock" shows
        // "CLOCK".
        string unLocalizedName = string.IsNullOrEmpty(kd.longName) ? kd.name : kd.longName;
        string newLongName = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_LONG_" + kd.id);

        nameText.text = (string.IsNullOrEmpty(newLongName) ? unLocalizedName : newLongName).ToUpper();

        if (kd != null)
        {
            UpdateUIForKnowledge();
        }

        if (interrogationController.Mode == InterrogationMode.Accusation)
        {
            rect.anchoredPosition = new Vector2(0, ACCUSATION_MODE_YPOS);
        }
        else
        {
            rect.anchoredPosition = new Vector2(0, NORMAL_MODE_YPOS);
        }

        if (dialoguePanel)
        {
            // if we're locked, provide no buttons!
            askButton.gameObject.SetActive(interrogationController.TestimonyActive && dialoguePanel.AskButtonActive);
            presentButton.gameObject.SetActive(interrogationController.TestimonyActive && dialoguePanel.PresentButtonActive && interrogationController.PresentAvailable);
        }
    }

    private void UpdateUIForKnowledge()
    {
        if (kd != null)
        {
            // Handle different types of data        
            AssignData();
        }
    }

    /// <summary>
    /// Fills the panel for the current item. It requires at least one element, because non-daemon
    /// items read elements[0].
    /// </summary>
    private void AssignData()
    {
        if (kd.detailedImage != null)
        {
            imageEntry.gameObject.SetActive(true);
            imageEntry.sprite = kd.detailedImage;
            imageEntry.SetNativeSize();
            // Displays the image at half its native size, for example 400×300 becomes 200×150.
            imageEntry.rectTransform.sizeDelta *= 0.5f;
        }
        else
        {
            imageEntry.gameObject.SetActive(false);
        }

        // Grows the row list to match the element count; it is never shrunk.
        for (int i = entryList.Count; i < kd.elements.Count; i++)
        {
            AddNewEntry();
        }

        if (kd.type != KnowledgeType.Daemon) // mannequin or movie or clock
        {
            // Non-daemon items show a single translated description for their first element in the
            // shared text field, and no value is used when the translation is missing.
            descText.text = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_DESC_" + kd.id + "_" + kd.elements[0].id);
        }
        else // we don't want daemon DAMAGE to be shown
        {
            for (int i = 0; i < kd.elements.Count; i++)
            {
                // use the id of the element as a unique key
                entryList[i].AssignString(kd.elements[i].description, GameManager.CurrentLevelName + "/KNOWLEDGE_DESC_" + kd.id + "_" + kd.elements[i].id);
                // Daemon rows are shown only for elements the player already knows.
                entryList[i].gameObject.SetActive(kd.elements[i].isKnown);
            }
        }

        // Hides rows left over from an item that had more elements.
        for (int i = kd.elements.Count; i < entryList.Count; i++)
        {
            entryList[i].gameObject.SetActive(false);
        }
    }

    public void OnLanguageChange()
    {
        if (kd == null)
        {
            return;
        }

        string unLocalizedName = string.IsNullOrEmpty(kd.longName) ? kd.name : kd.longName;
        string newLongName = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_LONG_" + kd.id);

        nameText.text = (string.IsNullOrEmpty(newLongName) ? unLocalizedName : newLongName).ToUpper();
        UpdateUIForKnowledge();

        // Retranslates every row, including hidden ones, from its stored term.
        for (int i = 0; i < entryList.Count; i++)
        {
            entryList[i].OnLanguageChange();
        }
    }

    private void AddNewEntry()
    {
        UI_KnowledgeDescriptionEntry newEntry = Instantiate(entryTemplate, contentParent);
        newEntry.Initialize(this, entryList.Count);
        entryList.Add(newEntry);
    }

    /// <summary>
    /// Calls the dialogue panel's Present method and then closes this panel.
    /// </summary>
    public void Ask()
    {
        dialoguePanel.Present();
        Hide();
    }

    public void OnElementSelected(int index)
    {
        elementIndex = index;

        // The row at index is not touched here; it enables its own selection box after calling
        // this method.
        for (int i = 0; i < entryList.Count; i++)
        {
            if (elementIndex != i)
            {
                entryList[i].OnDeselect();
            }
        }
    }
}
