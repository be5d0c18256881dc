/*
 * Runs a paged viewer over a list of daemon knowledge entries. Entries are added one at a time
 * through AddDaemon and browsed with MoveLeft, MoveRight and SetIndex, which wrap or bounds-check
 * currentIndex. Each move calls UpdateDaemon, which localizes the name and description, swaps the
 * image and lights one track marker. The panel has two button modes: Initialize sets up normal
 * browsing, and OnExorcism hides navigation and shows the choose button. In exorcism mode,
 * ChooseDaemon passes the current id to the ExorcismController. Show, UpdateDaemon and
 * ChooseDaemon index into the list, so at least one daemon must be added first.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DarkTonic.MasterAudio;

public class UI_DaemonologiePanel : BasePanel
{
    [SerializeField]
    private Image darkBg;

    [SerializeField]
    private Button chooseDaemonButton;
    [SerializeField]
    private Button daemonologieUITab;
    [SerializeField]
    private Sprite buttonSelected;
    [SerializeField]
    private Sprite buttonUnselected;
    [SerializeField]
    private TextMeshProUGUI dName;
    [SerializeField]
    private TextMeshProUGUI dInfo;
    [SerializeField]
    private Image dImage;
    [SerializeField]
    private Image[] track;
    [SerializeField]
    private Sprite inactiveTrack;
    [SerializeField]
    private Sprite activeTrack;

    [SerializeField]
    private Button leaveButton;
    [SerializeField]
    private Button leftButton;
    [SerializeField]
    private Button rightButton;

    TutorialController tc;

    /// <summary>
    /// Filled only through AddDaemon, and emptied by Reinitilize, which also resets the index to 0.
    /// </summary>
    private readonly List<KnowledgeData> daemons = new List<KnowledgeData>();
    private int currentIndex = 0;

    ExorcismController ec;

    /// <summary>
    /// Both references may be left unset: the tutorial controller is null-checked before use, but
    /// ChooseDaemon uses the exorcism controller directly.
    /// </summary>
    public void AssignReference(TutorialController tc, ExorcismController ec)
    {
        this.tc = tc;
        this.ec = ec;
    }

    public override void Initialize()
    {
        base.Initialize();

        if (leaveButton)
        {
            leaveButton.gameObject.SetActive(true);
        }

        if (rightButton)
        {
            rightButton.gameObject.SetActive(true);
        }

        if (leftButton)
        {
            leftButton.gameObject.SetActive(true);
        }

        // The choose button starts hidden. OnExorcism reverses all four of these visibility
        // settings.
        chooseDaemonButton.gameObject.SetActive(false);
    }

    public override void Reinitilize()
    {
        base.Reinitilize();
        daemons.Clear();
        currentIndex = 0;
    }

    /// <summary>
    /// Refreshes the whole page for currentIndex. Only the track marker whose position equals
    /// currentIndex gets the active sprite; if the index is past the end of the track array, no
    /// marker is lit.
    /// </summary>
    private void UpdateDaemon()
    {
        UpdateDaemonInfo();

        dImage.sprite = daemons[currentIndex].fullImage;
        // allow the height of the image to override the size
        dImage.SetNativeSize();

        for (int i = 0; i < track.Length; i++)
        {
            if (i == currentIndex)
            {
                track[i].sprite = activeTrack;
                continue;
            }
            track[i].sprite = inactiveTrack;
        }
    }

    private void UpdateDaemonInfo()
    {
        // The key combines the level name and the daemon id. If there is no translation, the name
        // falls back to the data's longName.
        string newLongName = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_LONG_" + daemons[currentIndex].id);
        dName.text = string.IsNullOrEmpty(newLongName) ? daemons[currentIndex].longName : newLongName;

        // The description key ends with a trailing underscore after the id. With no translation,
        // the text falls back to the first element's description, so every daemon needs at least
        // one element.
        string newDesc = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_DESC_" + daemons[currentIndex].id + "_");
        dInfo.text = string.IsNullOrEmpty(newDesc) ? daemons[currentIndex].elements[0].description : newDesc;
    }

    public void OnLanguageChange()
    {
        // Guards against a language switch before any daemon is loaded, which would otherwise
        // index an empty list.
        if (daemons.Count == 0) return;
        UpdateDaemonInfo();
    }

    public override void Toggle()
    {
        base.Toggle();
        daemonologieUITab.image.sprite = isVisible ? buttonSelected : buttonUnselected;
    }

    public void ShowForExorcism()
    {
        // Show turns the dark background on, so it has to be disabled after Show for the exorcism
        // view to end up without it.
        Show();
        darkBg.enabled = false;
    }

    public override void Show()
    {
        base.Show();
        darkBg.enabled = true;
        if (tc)
        {
            tc.Activate(TutorialModule.DaemonologyTab);
        }

        MasterAudio.FireCustomEvent("DaemonologieTab_Show", this.GetComponent<Transform>(), true);
        UpdateDaemon();
    }

    public override void Hide()
    {
        base.Hide();
        if (tc)
        {
            tc.Activate(TutorialModule.Motivation_ModuleComplete);
        }
        daemonologieUITab.image.sprite = buttonUnselected;
        MasterAudio.FireCustomEvent("DaemonologieTab_Hide", this.GetComponent<Transform>(), true);
    }

    /// <summary>
    /// Wraps forward. With three daemons, index 2 becomes 3, which equals the count and resets to
    /// 0.
    /// </summary>
    public void MoveRight()
    {
        currentIndex++;
        if (currentIndex == daemons.Count)
        {
            currentIndex = 0;
        }
        
        UpdateDaemon();
    }

    public void MoveLeft()
    {
        // Wraps backward. With three daemons, index 0 becomes -1 and resets to 2.
        currentIndex--;
        if (currentIndex == -1)
        {
            currentIndex = daemons.Count - 1;
        }

        UpdateDaemon();
    }

    public void SetIndex(int index)
    {
        // Out-of-range indices are ignored, leaving the current page unchanged.
        if (index >= 0 && index < daemons.Count)
        {
            currentIndex = index;
            UpdateDaemon();
        }
    }

    public void ChooseDaemon()
    {
        ec.ChooseDaemon(daemons[currentIndex].id);
    }
    
    public void AddDaemon(KnowledgeData daemon)
    {
        daemons.Add(daemon);
    }

    public void OnExorcism()
    {
        if (leaveButton)
        {
            leaveButton.gameObject.SetActive(false);
        }

        if (rightButton)
        {
            rightButton.gameObject.SetActive(false);
        }

        if (leftButton)
        {
            leftButton.gameObject.SetActive(false);
        }

        chooseDaemonButton.gameObject.SetActive(true);
    }
}
