/*
 * Pops up a list of action buttons next to an object the player clicked in the world, placing the
 * panel over that point on screen and following it each frame while visible. Show picks the world
 * anchor, sets the suffix, and either rebuilds the buttons from the action list or clears them.
 * Callers fill that list beforehand through AddAction, AddActions and ClearActions. A press hides
 * the panel and passes the button's index, the target position and the interaction position to the
 * player controller's OnAction, which is bound in AssignReferences. SetCamera must run before
 * Show, because Show projects with the camera without checking it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlayerActionPanel : BasePanel
{
    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI suffixLabel;
    [SerializeField] private RectTransform buttonParent;
    [SerializeField] private GameObject buttonTemplate;

    /// <summary>
    /// Fallback suffix text, used when the localization lookup returns an empty string.
    /// </summary>
    private readonly string textSuffix = "Already Recorded in Notes";

    /// <summary>
    /// Mirrors the actions handed to the base class; its order decides which button index maps to
    /// which action.
    /// </summary>
    private readonly List<Tuple<string, UnityEngine.Events.UnityAction>> actions = new List<Tuple<string, UnityEngine.Events.UnityAction>>();
    private readonly List<Button> buttons = new List<Button>();
    private readonly List<GameObject> buttonGOs = new List<GameObject>();
    /// <summary>
    /// Receives the pressed button's index, the target's position and the point one unit in front
    /// of it.
    /// </summary>
    private UnityEngine.Events.UnityAction<int, Vector3, Vector3> onActionSelected;

    private Vector3 targetPos;
    private Vector3 interactionPos;

    private Vector2 viewportPosition;
    private RectTransform rectTransform;
    private RectTransform rectCanvas;

    private Vector3 hitpoint;
    private Camera cam;

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        onActionSelected = gm.playerController.OnAction;
        base.AssignReferences(gm, uiManager);
        rectTransform = GetComponent<RectTransform>();
        // The UI manager's RectTransform supplies the canvas size used to turn viewport
        // coordinates into an anchored position.
        rectCanvas = uiManager.GetComponent<RectTransform>();
    }

    public void SetCamera(Camera cam)
    {
        this.cam = cam;
    }

    public void UpdateName(string name)
    {
        nameLabel.text = name;
    }

    /// <summary>
    /// Show the player action panel UI
    /// </summary>
    /// <param name="name">Title display: name of object being interacted upon</param>
    /// <param name="hit">Raycast Hit object </param>
    /// <param name="alreadyUsed">Whether the item is allowed to be used</param>
    public void Show(string name, RaycastHit hit, bool alreadyUsed)
    {
        nameLabel.text = name;
        hitpoint = hit.point;

        // NPCs and evidence replace the raw hit point with their own position plus their offset;
        // the NPC is checked first, so an object carrying both uses the NPC offset.
        NonPlayerActor npc = hit.transform.GetComponent<NonPlayerActor>();
        if (npc)
        {
            hitpoint = hit.transform.position + npc.interactionOffset;
        }
        else
        {
            EvidenceController ec = hit.transform.GetComponent<EvidenceController>();
            if (ec)
            {
                hitpoint = hit.transform.position + ec.interactionOffset;
            }
        }

        viewportPosition = cam.WorldToViewportPoint(hitpoint);        
        // Maps viewport 0..1 to minus half through plus half of the canvas size; for example, x
        // 0.75 on a 1920-wide canvas gives 1440 - 960 = 480.
        rectTransform.anchoredPosition = new Vector2(viewportPosition.x * rectCanvas.sizeDelta.x - rectCanvas.sizeDelta.x / 2.0f, viewportPosition.y * rectCanvas.sizeDelta.y - rectCanvas.sizeDelta.y / 2.0f);

        targetPos = hit.transform.position;
        // transform.forward has unit length, so interactionPos lies exactly one unit in front of
        // the target.
        interactionPos = hit.transform.position + hit.transform.forward;

        base.Show();
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("InvestigationPanel_Show", transform);

        // An already-used object shows the suffix and offers no buttons at all.
        if (alreadyUsed)
        {
            string localItemText = I2.Loc.LocalizationManager.GetTranslation("UI/PlayerActionPanel/Suffix");
            // An empty translation falls back to the English constant, and either text is wrapped
            // in parentheses.
            suffixLabel.text = "(" + (string.IsNullOrEmpty(localItemText) ? textSuffix : localItemText) + ")";
            ClearButtons();
        }
        else
        {
            suffixLabel.text = string.Empty;
            UpdateButtons();
        }
    }

    
    /// <summary>
    /// Keeps the panel pinned over the hit point as the view moves; without a camera it reapplies
    /// the last viewport position.
    /// </summary>
    private void Update()
    {
        if (isVisible)
        {
            if(cam != null)
            {
                viewportPosition = cam.WorldToViewportPoint(hitpoint);
            }

            rectTransform.anchoredPosition = new Vector2(viewportPosition.x * rectCanvas.sizeDelta.x - rectCanvas.sizeDelta.x / 2.0f, viewportPosition.y * rectCanvas.sizeDelta.y - rectCanvas.sizeDelta.y / 2.0f);
        }
    }
    
    #region Button Functionality

    /// <summary>
    /// Add provided actions to the current panel.
    /// </summary>
    /// <param name="actions"></param>
    public override void AddAction(params Tuple<string, UnityEngine.Events.UnityAction>[] actions)
    {
        // The base class receives the same actions, while this local list drives the buttons.
        base.AddAction(actions);
        for (int i = 0; i < actions.Length; i++)
            this.actions.Add(actions[i]);
    }

    /// <summary>
    /// Add provided actions to the current panel.
    /// </summary>
    /// <param name="actions"></param>
    public override void AddActions(List<Tuple<string, UnityEngine.Events.UnityAction>> actions)
    {
        base.AddActions(actions);
        this.actions.AddRange(actions);
    }

    public override void ClearActions()
    {
        base.ClearActions();
        actions.Clear();
    }

    /// <summary>
    /// Update the existing buttons on the current panel.
    /// </summary>
    public void UpdateButtons()
    {
        // The pool only grows: a button is cloned from the template for each action beyond the
        // current count, and none are destroyed.
        for (int i = buttons.Count; i < actions.Count; i++)
        {
            GameObject buttonGO = Instantiate<GameObject>(buttonTemplate, buttonParent);
            buttonGOs.Add(buttonGO);
            buttons.Add(buttonGO.GetComponent<Button>());
        }

        for (int i = 0; i < actions.Count; i++)
        {
            // local copy
            int index = i;

            buttons[i].gameObject.SetActive(true);
            // Pooled buttons are reused across Show calls, so old listeners are removed first to
            // stop one press firing several actions.
            buttons[i].onClick.RemoveAllListeners();
            // The lambda captures index rather than i, because a for-loop variable is shared
            // across iterations and every button would otherwise report actions.Count.
            buttons[i].onClick.AddListener(() => OnButtonPress(index));
            buttons[i].GetComponentInChildren<TextMeshProUGUI>().text = actions[i].value1;
            // An action labelled exactly "Locked" is shown but cannot be pressed.
            buttons[i].interactable = actions[i].value1 != "Locked";
        }

        // Buttons left over from a longer earlier list are hidden rather than removed.
        for (int i = actions.Count; i < buttons.Count; i++)
            buttons[i].gameObject.SetActive(false);        
    }

    /// <summary>
    /// Complete a requested action based off of the item selected.
    /// </summary>
    /// <param name="index"></param>
    public void OnButtonPress(int index)
    {
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("InvestigationItem_Click", transform);

        Hide();
        // targetPos and interactionPos are the values captured by the most recent Show call.
        onActionSelected.Invoke(index, targetPos, interactionPos);
    }

    private void ClearButtons()
    {
        // buttons and buttonGOs hold the same pooled objects, so this loop hides every button.
        foreach (var item in buttonGOs)
        {
            item.SetActive(false);
        }

        for (int i = actions.Count; i < buttons.Count; i++)
            buttons[i].gameObject.SetActive(false);
    }    

    /// <summary>
    /// Sets interactable on every pooled button, hidden ones included, which overrides the "Locked"
    /// state until UpdateButtons runs again.
    /// </summary>
    public void SetActions(bool interactable)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].interactable = interactable;
        }
    }
    #endregion
}
