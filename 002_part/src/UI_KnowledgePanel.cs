/*
 * Manages the knowledge board. Items added through AddNode either go to the daemonologie panel or
 * become nodes on one of three tabbed boards (character, physical, psychological). Each board
 * keeps its own map from snapped grid position to node, and activeGrid points at one of them:
 * placement switches it to the item's board and then back to the shown tab's board, which removals
 * and link repath checks use. UpdateLinks draws line renderers between linked nodes, and those
 * lines are asked to check their paths whenever a grid cell changes. Tab badges are recomputed
 * from node badge state on add, select and load, and AddNode does nothing until the base class's
 * init flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Where player access list of knowledges into three category.
/// </summary>
public class UI_KnowledgePanel : BasePanel, IGridHandler
{
    /// <summary>
    /// Points at one of the three per-board grids below. Keys are snapped positions, so lookups
    /// rely on exact equality with positions produced by the same rounding.
    /// </summary>
    private Dictionary<Vector2, GameObject> activeGrid = new Dictionary<Vector2, GameObject>();

    private Dictionary<Vector2, GameObject> characterKnowledgeGrid = new Dictionary<Vector2, GameObject>();
    private Dictionary<Vector2, GameObject> physicalKnowledgeGrid = new Dictionary<Vector2, GameObject>();
    private Dictionary<Vector2, GameObject> psychologicalKnowledgeGrid = new Dictionary<Vector2, GameObject>();

    /// <summary>
    /// nodes keeps add order for saving and iteration. nodeDict is keyed by GameObject name, but
    /// UpdateLinks looks it up by data.id, so those lookups only succeed when a node's name matches
    /// its knowledge id.
    /// </summary>
    private readonly List<UI_KnowledgeNode> nodes = new List<UI_KnowledgeNode>();
    private readonly Dictionary<string, UI_KnowledgeNode> nodeDict = new Dictionary<string, UI_KnowledgeNode>();

    /// <summary>
    /// linkDict is keyed by link id and throws on a duplicate. linkList is what repath checks and
    /// clearing walk through.
    /// </summary>
    private readonly Dictionary<string, UI_LineRenderer> linkDict = new Dictionary<string, UI_LineRenderer>();
    private readonly List<UI_LineRenderer> linkList = new List<UI_LineRenderer>();

    /// <summary>
    /// Knowledge already shown. AddNode uses it to reject re-adds, and UpdateAllLinks walks it in
    /// add order.
    /// </summary>
    private readonly List<KnowledgeData> dataList = new List<KnowledgeData>();

    protected bool allowInteraction;

    public bool AllowInteraction
    {
        get => allowInteraction;
        // Pushes the flag to every existing node. Nodes added later take the current value in
        // AddNode.
        set
        {
            allowInteraction = value;

            for (int i = 0; i < nodes.Count; ++i)
            {
                nodes[i].SetInteractable(allowInteraction);
            }
        }
    }

    // Prefab reference
    [SerializeField] private UI_KnowledgeDescriptionPanel knowledgeDescriptionPanel;
    [SerializeField] private UI_NotificationBannerPanel bannerPanel;
    [SerializeField] private UI_KnowledgeNode nodeTemplate;
    [SerializeField] private UI_KnowledgeLineRenderer lineRendererTemplate;
    [SerializeField] private ScrollRect scrollRect;

    // Character tab
    [SerializeField] private RectTransform characterContentParent;
    [SerializeField] private RectTransform characterNodeParent;
    [SerializeField] private UI_Tab characterTab;

    // Physical tab
    [SerializeField] private RectTransform physicalContentParent;
    [SerializeField] private RectTransform physicalNodeParent;
    [SerializeField] private UI_Tab physicalTab;

    // Psychological tab
    [SerializeField] private RectTransform PsychologicalContentParent;
    [SerializeField] private RectTransform PsychologicalNodeParent;
    [SerializeField] private UI_Tab PsychologicalTab;

    // Daemonologie panel
    [SerializeField] private UI_DaemonologiePanel dp;

    // Zoom slider
    [SerializeField] private Slider zoomSlider;

    [SerializeField] private UI_PopUp reorganizePopUp;

    // Core reference
    private UI_Node selectedNode;
    private KnowledgeController kc;
    private InterrogationController ic;
    private TutorialController tc;
    private PlayerController pc;
    private PlayerActionPanel playerActionPanel;

    // Default constant
    public const float GRID_UNIT = 53;
    /// <summary>
    /// GetGridUnit reports GRID_UNIT to grid users, while placement here steps by NODE_UNIT.
    /// </summary>
    public const float NODE_UNIT = 70;

    // Grid size constant
    public const float GRID_LEFT_EDGE = 53;
    /// <summary>
    /// The top-left cell is (53, -53). x is clamped to 53..473, which gives seven columns 70 apart,
    /// and rows extend downward without limit.
    /// </summary>
    public const float GRID_TOP_EDGE = -53;
    public const float GRID_RIGHT_EDGE = 473;

    public override void Initialize()
    {
        base.Initialize();

        // 0.5 lerps to a content scale of 1.0 in OnZoomSliderChanged.
        zoomSlider.value = 0.5f;

        // Initialize pop ups
        reorganizePopUp.Init();

        characterTab.Initialize();
        physicalTab.Initialize();
        PsychologicalTab.Initialize();
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);

        pc = gm.playerController;
        kc = gm.knowledgeController;
        ic = gm.interrogationController;
        tc = gm.tutorialController;
        knowledgeDescriptionPanel = uiManager.GetPanel(PanelGroupType.HUD, "knowledgeDescription") as UI_KnowledgeDescriptionPanel;
        bannerPanel = uiManager.GetPanel(PanelGroupType.HUD, "notificationBanner") as UI_NotificationBannerPanel;
        playerActionPanel = uiManager.GetPanel(PanelGroupType.HUD, "playerAction") as PlayerActionPanel;

        // Destroys nodes and links left from an earlier assignment, so the board starts empty.
        ClearNodesAndData();

        AllowInteraction = true;

        // Opens on the character tab, which also makes the character grid active.
        SetTabActive("Character");
    }

    protected void ClearNodesAndData()
    {
        // Node and link objects are destroyed before the lists that reference them are cleared.
        for (int i = 0; i < nodes.Count; ++i)
        {
            Destroy(nodes[i].gameObject);
        }

        for (int i = 0; i < linkList.Count; ++i)
        {
            Destroy(linkList[i].gameObject);
        }

        dataList.Clear();
        nodes.Clear();
        nodeDict.Clear();
        linkDict.Clear();
        linkList.Clear();

        activeGrid.Clear();
        physicalKnowledgeGrid.Clear();
        psychologicalKnowledgeGrid.Clear();
        characterKnowledgeGrid.Clear();
    }

    // Load saved evidence badge data
    public void OnLoadData(SavedGameData.Level level)
    {
        for (int i = 0; i < nodes.Count; ++i)
        {
           // Nodes the save marks as seen lose their badge. Each tab badge is then recomputed from
           // the nodes that still show one.
           if (level.GetVal(nodes[i].ID, level.evidenceUISeen))
            {
                nodes[i].OnHideBadge();
            }
        }

        characterTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Character));
        physicalTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Physical));
        PsychologicalTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Psychological));
    }

    public SavedGameData.Level.BData[] OnSaveData()
    {
        // One entry per node in nodes order, pairing its id with whether its badge is hidden.
        SavedGameData.Level.BData[] bData = new SavedGameData.Level.BData[nodes.Count];

        for (int i = 0; i < nodes.Count; ++i)
        {
            bData[i].id = nodes[i].ID;
            bData[i].val = nodes[i].HiddenBadge();
        }

        return bData;
    }

    /// <summary>
    /// Limits interaction to the node with this id, or enables every node for an empty id. Returns
    /// the first interactable node in list order, or null if none matches.
    /// </summary>
    public UI_Node SetNodesInteractable(string id)
    {
        UI_Node firstNode = null;

        for (int i = 0; i < nodes.Count; ++i)
        {
            // Make all nodes interactable if id is empty
            nodes[i].SetInteractable(nodes[i].ID == id || id == "");

            // Get the first interactable node
            if (firstNode == null && nodes[i].Interactable)
            {
                firstNode = nodes[i];
            }
        }

        return firstNode;
    }

    // Drop of tab, Character, Pyhsical, Psychological
    public void SetTabActive(string tabName)
    {
        // Physical is the default, so an unrecognised tab name shows the physical board.
        KnowledgeType type = KnowledgeType.Physical;

        switch (tabName)
        {
            // Returns before any board visibility, grid, sound or selection change, so the current
            // tab stays as it is.
            case "Daemonologie":
                type = KnowledgeType.Daemon;
                return;
            case "Character":
                type = KnowledgeType.Character;
                break;
            case "Physical":

                type = KnowledgeType.Physical;

                // The evidence-icon tutorial step is activated only once the tab-select step has
                // been completed.
                if (tc)
                {
                    tc.Activate(TutorialModule.PhysicalEvidenceIcon);
                    tc.Activate(TutorialModule.Physicality_Select);
                    if (tc.HasCompleted(TutorialModule.AskEvidence_TabSelect))
                        tc.Activate(TutorialModule.AskEvidence_Icon);
                }

                break;
            case "Psychological":

                type = KnowledgeType.Psychological;

                if (tc)
                    tc.Activate(TutorialModule.PsychologicalEvidenceTab);
                break;
        }

        characterContentParent.gameObject.SetActive(type == KnowledgeType.Character);
        physicalContentParent.gameObject.SetActive(type == KnowledgeType.Physical);
        PsychologicalContentParent.gameObject.SetActive(type == KnowledgeType.Psychological);

        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("KnowledgeTab_Click", this.GetComponent<Transform>());

        // Makes the shown board's grid active, so later removals and repath checks address it.
        SetGridByKnowledgeType(type);
        DeselectNodes();
    }

    public KnowledgeType GetActiveTab()
    {
        // Falls back to Character when no board is active.
        if (characterContentParent.gameObject.activeSelf)
            return KnowledgeType.Character;
        else if (physicalContentParent.gameObject.activeSelf)
            return KnowledgeType.Physical;
        else if (PsychologicalContentParent.gameObject.activeSelf)
            return KnowledgeType.Psychological;
        else
            return KnowledgeType.Character;
    }

    public UI_Tab GetTabObject(KnowledgeType type)
    {
        switch (type)
        {
            case KnowledgeType.Character:
                return characterTab;
            case KnowledgeType.Physical:
                return physicalTab;
            case KnowledgeType.Psychological:
                return PsychologicalTab;
        }

        return null;
    }

    public void AddNode(KnowledgeData data)
    {
        // No initialization, ignore
        if (!init)
            return;

        // Already added, ignore re-add
        if (dataList.Contains(data))
        {
            // A re-add only refreshes the description panel.
            knowledgeDescriptionPanel.UpdateUIState();
            return;
        }

        // Daemon knowledge goes to the daemonologie panel and gets no node or grid cell.
        if (data.type == KnowledgeType.Daemon)
        {
            dp.AddDaemon(data);
            return;
        }

        // The core parent to parent the node
        RectTransform nodeParent = null;

        // Badges set here are provisional; all three are recomputed from node state at the end of
        // the method.
        switch (data.type)
        {
            case KnowledgeType.Character:
                characterTab.SetBadge(true);
                nodeParent = characterNodeParent;
                break;
            case KnowledgeType.Physical:
                physicalTab.SetBadge(true);
                nodeParent = physicalNodeParent;
                break;
            case KnowledgeType.Psychological:
                PsychologicalTab.SetBadge(true);
                nodeParent = PsychologicalNodeParent;
                break;
        }

        // Actually add the node; parented based on
        UI_KnowledgeNode node = Instantiate(nodeTemplate, nodeParent);
        node.Initialize(this);
        node.AssignData(data);
        node.gameObject.SetActive(true);
        node.SetInteractable(AllowInteraction);
        // Every new node starts at the top-left cell, so AddNodeToValidGridPos places it in the
        // first free cell, scanning each row left to right.
        node.rect.anchoredPosition = new Vector2(GRID_LEFT_EDGE, GRID_TOP_EDGE);

        AddNodeToValidGridPos(node, data.type);
        // Back to the shown tab's grid, which link paths and removals use
        SetGridByKnowledgeType(GetActiveTab());

        // Add to local list to manage
        nodes.Add(node);
        nodeDict.Add(node.name, node);

        // Add knowledge to list in order to track
        dataList.Add(data);

        reorganizePopUp.OnShow();

        // Lines crossing the newly occupied cell are asked whether they need a new path.
        CheckForLinkRepath(node.rect.anchoredPosition);

        if (knowledgeDescriptionPanel)
        {
            knowledgeDescriptionPanel.UpdateUIState();
        }

        characterTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Character));
        physicalTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Physical));
        PsychologicalTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Psychological));
    }

    private void SetGridByKnowledgeType(KnowledgeType type)
    {
        switch (type)
        {
            case KnowledgeType.Character:
                activeGrid = characterKnowledgeGrid;
                break;
            case KnowledgeType.Physical:
                activeGrid = physicalKnowledgeGrid;
                break;
            case KnowledgeType.Psychological:
                activeGrid = psychologicalKnowledgeGrid;
                break;
        }
    }

    /// <summary>
    /// Snaps the node to a grid cell on the board for this type and claims the first free cell from
    /// there. activeGrid is left pointing at that board afterwards.
    /// </summary>
    public void AddNodeToValidGridPos(UI_Node node, KnowledgeType type)
    {
        SetGridByKnowledgeType(type);

        //Round node pos to nearest valid grid position
        var nodePos = node.rect.anchoredPosition;
        // Example: x = 100 gives 100 - 53 = 47, and 47 % 70 = 47 ≥ 35, so it rounds up to 70,
        // giving 123. y is capped at -53 so a node never sits above the first row.
        nodePos.x = RoundToNearestGridUnit(nodePos.x, GRID_LEFT_EDGE);
        nodePos.x = Mathf.Clamp(nodePos.x, GRID_LEFT_EDGE, GRID_RIGHT_EDGE);
        nodePos.y = RoundToNearestGridUnit(nodePos.y, GRID_TOP_EDGE);
        nodePos.y = Mathf.Min(GRID_TOP_EDGE, nodePos.y);

        //Check if anything is occupying it - run down row till grid slot is available
        while (activeGrid.ContainsKey(nodePos))
        {
            // Steps right one node width; past 473 it wraps to 53 a row lower. With a full first
            // row, a node lands at (53, -123). The loop always ends because rows keep going down.
            nodePos.x += NODE_UNIT;
            if (nodePos.x > GRID_RIGHT_EDGE)
            {
                nodePos.x = GRID_LEFT_EDGE; //Reset
                nodePos.y -= NODE_UNIT; //Move a row down
            }
        }

        node.rect.anchoredPosition = nodePos;
        // The key is the final snapped position, and RemoveNode frees the cell using the node's
        // current position. A node moved without updating the grid therefore won't free its cell.
        activeGrid.Add(node.rect.anchoredPosition, node.gameObject);
    }

    public void RemoveNode(UI_Node node, KnowledgeType type)
    {
        // Frees the cell in the currently active grid, keyed by the node's current anchored
        // position.
        activeGrid.Remove(node.rect.anchoredPosition);

        CheckForLinkRepath(node.rect.anchoredPosition);

        if (reorganizePopUp)
        {
            reorganizePopUp.OnHide();
        }
    }

    public Vector2 GetNodePosition(string nodeID)
    {
        if (nodeDict.ContainsKey(nodeID))
        {
            // Returns the world-space position, not the grid position. Unknown ids give
            // Vector2.zero.
            return nodeDict[nodeID].rect.position;
        }

        return Vector2.zero;
    }

    public bool PosOccupied(Vector2 pos)
    {
        return activeGrid.ContainsKey(pos);
    }

    public float GetGridUnit()
    {
        return GRID_UNIT;
    }

    /// <summary>
    /// Snaps value to the nearest multiple of NODE_UNIT measured from gridOffset; an exact half
    /// moves away from the offset. Example: value -150 with offset -53 gives -97, remainder 27 &lt;
    /// 35, so -97 + 27 = -70, and the result is -123.
    /// </summary>
    private float RoundToNearestGridUnit(float value, float gridOffset)
    {
        var outputUnit = Mathf.Round(value - gridOffset);
        var normalisedUnit = Mathf.Abs(outputUnit % NODE_UNIT);
        if (normalisedUnit < (NODE_UNIT / 2))
        {
            if (outputUnit > 0)
                outputUnit -= normalisedUnit;
            else
                outputUnit += normalisedUnit;
        }
        else
        {
            var remainingGridUnit = NODE_UNIT - normalisedUnit;
            if (outputUnit > 0)
                outputUnit += remainingGridUnit;
            else
                outputUnit -= remainingGridUnit;
        }

        outputUnit += gridOffset;
        return outputUnit;
    }

    public void OnKnowledgeSelected(string id)
    {
        ic.OnKnowledgeSelected(id);
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("KnowledgeTab_Ask", this.GetComponent<Transform>());
        characterTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Character));
        physicalTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Physical));
        PsychologicalTab.SetBadge(!AreAllNodesSelected(KnowledgeType.Psychological));
    }

    /// <summary>
    /// The tab badge should only stay on when there are recent knowledge not seen by player in that tab
    /// </summary>
    private bool AreAllNodesSelected(KnowledgeType type)
    {
        // Also true when there are no nodes of this type. Each node's type is looked up through
        // the knowledge controller by id.
        for (int i = 0; i < nodes.Count; ++i)
        {
            if (kc.GetKnowledge(nodes[i].ID).type == type && !nodes[i].HiddenBadge())
                return false;
        }

        return true;
    }

    public void OnLanguageChange()
    {
        if (knowledgeDescriptionPanel)
        {
            knowledgeDescriptionPanel.OnLanguageChange();
        }

        for (int i = 0; i < nodes.Count; ++i)
        {
            nodes[i].AdjustNameLabel();
        }
    }

    public void NavigateToNode(string id)
    {
        // The indexer throws for an id with no node.
        UI_Node node = nodeDict[id];

        if (selectedNode != null)
        {
            // Only one node stays selected: the previous one is deselected first.
            selectedNode.OnDeselected();
        }

        selectedNode = node;
        selectedNode.OnSelected();

        bannerPanel.ClearBanner(id);
    }

    public Vector3 GetNodeRect(string id)
    {
        return nodeDict[id].transform.position;
    }

    public void DeselectNodes()
    {
        if (selectedNode != null)
        {
            selectedNode.OnDeselected();
        }
    }

    public void AllowScrollRectDrag(bool allow)
    {
        scrollRect.horizontal = allow;
        scrollRect.vertical = allow;
    }

    public void UpdateAllLinks()
    {
        for (int i = 0; i < dataList.Count; ++i)
        {
            UpdateLinks(dataList[i]);
        }
    }

    /// <summary>
    /// Draws each known link from this node once. A link is skipped if the node already has an
    /// originating link to that target, if the target has no node yet, or if no property id is set.
    /// Lines are created under characterNodeParent.
    /// </summary>
    public void UpdateLinks(KnowledgeData data)
    {
        UI_KnowledgeNode node = nodeDict[data.id];

        for (int i = 0; i < data.links.Count; ++i)
        {
            if (data.links[i].known && !node.ContainsOriginatingLink(data.links[i].linkTargetID))
            {
                UI_KnowledgeNode targetNode = nodes.Find(n => n.name == data.links[i].linkTargetID);

                if (targetNode != null && !string.IsNullOrEmpty(data.links[i].linkPropertyID))
                {
                    KnowledgePropertyData linkProperty = kc.GetKnowledgeProperty(data.links[i].linkPropertyID);

                    if (data.links[i] == null)
                    {
                        Debug.LogError(data.name + ": link is null at" + data.links[i]);
                        return;
                    }
                    if (linkProperty == null)
                    {
                        Debug.LogError("Knowledge property data doesn't exist for " + data.links[i].linkPropertyID);
                        // A missing property is logged, and the loop moves on to the next link.
                        continue;
                    }

                    UI_KnowledgeLineRenderer line = Instantiate(lineRendererTemplate, characterNodeParent);
                    line.Initialize(this, this);
                    line.DrawLine(data.links[i].linkDisplayName, node, targetNode);

                    node.AddOriginatingLink(line);
                    targetNode.AddArrivingLink(line);

                    Debug.Log("Finished forming link");
                    // Dictionary.Add throws if this link id is already present.
                    linkDict.Add(data.links[i].linkID, line);
                    linkList.Add(line);
                }
            }
        }
    }

    public void CheckForLinkRepath(Vector2 affectedNode)
    {
        // Grid cells sit on whole numbers (53 plus multiples of 70), so the position is rounded
        // before it is compared with them.
        affectedNode.x = Mathf.Round(affectedNode.x);
        affectedNode.y = Mathf.Round(affectedNode.y);

        for (int i = 0; i < linkList.Count; ++i)
        {
            linkList[i].CheckForRepath(affectedNode);
        }
    }

    public void OnShowDetailedPanel()
    {
        //HUD hided with clue info panel
        playerActionPanel.Hide();
        pc.DeSelectInteractingObject();
    }

    public void HideDetailedPanel()
    {
        if (knowledgeDescriptionPanel.IsVisible())
        {
            knowledgeDescriptionPanel.Hide();
        }
    }

    public void HideBannerPanel()
    {
        if (bannerPanel.IsVisible())
        {
            bannerPanel.Hide();
        }
    }

    public void OnZoomSliderChanged(float value)
    {
        // Maps the slider's 0..1 to a scale of 0.5..1.5 and applies it to characterContentParent.
        float contentScale = Mathf.Lerp(0.5f, 1.5f, value);

        characterContentParent.localScale = new Vector3(contentScale, contentScale, 1);
    }

    public float GetContentScale()
    {
        // Inverse of the current scale; at the smallest zoom of 0.5 this returns 2.
        return 1 / characterContentParent.localScale.x;
    }
}
