/*
 * Shows one schedule action group as a stretchable block on a timeline row and owns the child
 * action elements laid out inside it by time. Initialize wires up the panel, the row and the
 * inspector-refresh callback, and registers the transforms that scale with zoom. AssignData then
 * sets the data, name and colours, and either builds the fixed start group (index 0, shown only in
 * editing) or generates action elements. Edits such as adding, inserting, deleting or dragging
 * write into the group's data, then re-layout through Arrange. Selection, drag-end, delete, copy
 * and paste requests go to the row or panel, keyed by this group's index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Chronosight;

public class UI_ScheduleActionGroup : StretchableElement, IPointerClickHandler, IUpdateable, IPointerEnterHandler,
    IPointerExitHandler
{

    /// <summary>
    /// Backing field for IsUpdated; the setter is the only path that keeps the update badge in
    /// sync.
    /// </summary>
    private bool isUpdated = false;

    public Image verificationBadge;

    public string ID => data.id;

    /// <summary>
    /// AssignData sets this from data.isNew, so the badge reflects the data each time the group is
    /// rebound.
    /// </summary>
    public bool IsUpdated
    {
        get => isUpdated;
        set
        {
            isUpdated = value;
            if(updateBadge)
                updateBadge.OnUpdateBadge(isUpdated);
        }
    }

    /// <summary>
    /// Goes from world to screen to this rect's local space; the null camera arguments treat the
    /// canvas as screen-space overlay.
    /// </summary>
    public Vector2 GetVerifiedBadgeAnchoredPosition(RectTransform rectTransform)
    {
        var localPoint = new Vector2();
        var screenPoint = RectTransformUtility.WorldToScreenPoint(null, verificationBadge.rectTransform.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, null, out localPoint);
        return localPoint;
    }
    
    /// <summary>
    /// Edits made here write directly into this object's action list and start/end times, and the
    /// row reads them after drag ends.
    /// </summary>
    public ScheduleActionGroupData data;
    private string actorID;
    private string scheduleID;
    /// <summary>
    /// Position of this group within its row. Zero marks the start group, and the value is sent
    /// with every call back to the row.
    /// </summary>
    private int index;
    private UI_SchedulePanel panel;
    private UI_ScheduleActionRow row;
    private UI_TooltipTrigger tooltipTrigger;

    [SerializeField] private Image bg;
    [SerializeField] private UI_ScheduleActionElement template;

    [SerializeField] private RectTransform nameTextParent;
    [SerializeField] private TextMeshProUGUI nameText;

    [SerializeField] private UI_HoverButton hoverButton;
    
    [SerializeField] private Image highlight;

    [SerializeField] private Sprite normal;
    [SerializeField] private Sprite verified;

    [SerializeField] private Color32 normalColour = new Color32(52, 55, 55, 255);
    [SerializeField] private Color32 verifiedColour = new Color32(53, 73, 92, 255);
    [SerializeField] private Color32 conflictingColour = new Color32(53, 73, 92, 255);

    [SerializeField] private Color32 normalTextColour = new Color32(255, 255, 255, 255);
    [SerializeField] private Color32 disabledTextColour = new Color32(55, 55, 55, 255);

    [SerializeField] private Selectable selectable;

    [SerializeField] private Button addButton;
    [SerializeField] private Button deleteButton;
    [SerializeField] private Button insertBehindButton;
    [SerializeField] private Image outline;

    [SerializeField] private UI_NotificationBadge updateBadge;

    /// <summary>
    /// Kept aligned by position with data.actions, so element i always displays action i.
    /// </summary>
    private readonly List<UI_ScheduleActionElement> elements = new List<UI_ScheduleActionElement>();

    protected bool isDragging = false;
    /// <summary>
    /// origPos, minX and maxX are captured at the start of a whole-group drag and bound
    /// ApplyPosition's clamp.
    /// </summary>
    protected Vector2 origPos;
    private float minX;
    private float maxX;

    /// <summary>
    /// Updated at the end of every Update, so the next frame's mouse delta is measured frame to
    /// frame.
    /// </summary>
    private Vector3 lastMousePos = Vector2.zero;
    
    private UnityAction onRefreshInspector;
    
    public RectTransform rectTransform { get; private set; }

    public bool Interactable => selectable.interactable;

    /// <summary>
    /// Must run before AssignData, which uses panel for the tooltip and passes onRefreshInspector
    /// to child elements. Each call appends to scaleableRectTransforms again, so calling it twice
    /// registers the same transforms twice.
    /// </summary>
    public void Initialize(UI_SchedulePanel panel, UI_ScheduleActionRow row, UnityAction onRefreshInspector)
    {
        this.panel = panel;
        this.row = row;
        this.onRefreshInspector = onRefreshInspector;

        if (GameManager.Mode == GameMode.Gameplay)
        {
            addButton.gameObject.SetActive(false);
        }
        
        // Side handles can resize the group only in editing mode.
        AllowStretching(GameManager.Mode == GameMode.Editing);

        if (updateBadge)
        {
            updateBadge.Initialize();
        }
        
        if (tooltipTrigger == null) tooltipTrigger = GetComponent<UI_TooltipTrigger>();
        
        if (nameTextParent)
        {
            scaleableRectTransforms.Add(nameTextParent);
        }

        if (addButton)
        {
            scaleableRectTransforms.Add(addButton.GetComponent<RectTransform>());
        }

        if (deleteButton)
        {
            scaleableRectTransforms.Add(deleteButton.GetComponent<RectTransform>());
        }

        if (leftStretchHandle)
        {
            scaleableRectTransforms.Add(leftStretchHandle);
        }

        if (rightStretchHandle)
        {
            scaleableRectTransforms.Add(rightStretchHandle);
        }

        if (highlight)
        {
            highlight.enabled = false;
        }

        // This property is separate from rect, which AssignData and UpdateAddButtonPosition fetch
        // lazily when it is null.
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Turning off the background raycast target lets clicks and hover pass through a disabled
    /// group, alongside the greyed text.
    /// </summary>
    public void SetInteractive(bool interactable)
    {
        nameText.color = interactable ? normalTextColour : disabledTextColour;
        selectable.interactable = interactable;
        bg.raycastTarget = interactable;
        if (hoverButton)
        {
            hoverButton.SetInteractable(interactable);
        }
    }

    /// <summary>
    /// Stores the ids and the index first, because the single-argument overload branches on index.
    /// The tooltip key is built as actorID, scheduleID and group id joined by underscores.
    /// </summary>
    public void AssignData(ScheduleActionGroupData data, string actorID, string scheduleID, int index, bool isAlibi)
    {
        this.actorID = actorID;
        this.scheduleID = scheduleID;

        AssignIndex(index);

        if (rect == null) rect = GetComponent<RectTransform>();

        if (tooltipTrigger)
        {
            var tooltipName = actorID + "_" + scheduleID + "_" + data.id;
            tooltipTrigger.Initialize(tooltipName, panel, TooltipType.ActionGroup);
        }
        
        AssignData(data);
    }

    /// <summary>
    /// Can be called alone to rebind data, but it relies on index and rect already being set by the
    /// longer overload.
    /// </summary>
    public void AssignData(ScheduleActionGroupData data)
    {
        this.data = data;

        LocalizeDisplayName();
        name = data.id;
        IsUpdated = data.isNew;

        //StartTime and Startgroup shouldn't be deleted or pushed into an offset from time 0
        if (index == 0)
        {
            rect.sizeDelta = new Vector2(120, rect.sizeDelta.y); // Size matches that of the corresponding group gameobject
            // The start group is hidden in gameplay, so the setup below runs only in editing mode.
            gameObject.SetActive(GameManager.Mode == GameMode.Editing);

            if (gameObject.activeSelf)
            {
                SetUpAsStartGroup();
            }
        }
        else
        {
            // Other groups show in both modes, but child action elements are built only when
            // editing.
            gameObject.SetActive(true);

            if (GameManager.Mode == GameMode.Editing)
            {
                GenerateActions(data);
            }
        }
        

        // Conflict takes precedence over verification. A group that is both conflicting and
        // verified gets the normal sprite with the conflicting colour.
        if (bg)
        {
            if (data.conflicting)
            {
                bg.sprite = normal;
                bg.color = conflictingColour;
            }
            else
            if (data.IsVerified)
            {
                bg.sprite = verified;
                bg.color = verifiedColour;
            }
            else
            {
                bg.sprite = normal;
                bg.color = normalColour;
            }
        }

        if (verificationBadge)
        {
            // The badge follows data.corroborated, independently of the IsVerified check used for
            // the background.
            verificationBadge.enabled = data.corroborated;
        }
    }

    /// <summary>
    /// Falls back in order: the translation of locID, then label, then id. For example, with an
    /// empty label and no translation, the id is shown.
    /// </summary>
    public void LocalizeDisplayName()
    {
        string displayName = string.IsNullOrEmpty(data.label) ? data.id : data.label;
        string translatedDisplayName = I2.Loc.LocalizationManager.GetTermTranslation(data.locID);
        nameText.text = string.IsNullOrEmpty(translatedDisplayName) ? displayName : translatedDisplayName;
    }

    public void AssignIndex(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// Same lookup as LocalizeDisplayName, but it reads the passed-in data rather than the stored
    /// field.
    /// </summary>
    public void OnLanguageChange(ScheduleActionGroupData data)
    {
        string displayName = string.IsNullOrEmpty(data.label) ? data.id : data.label;
        string translatedDisplayName = I2.Loc.LocalizationManager.GetTermTranslation(data.locID);
        nameText.text = string.IsNullOrEmpty(translatedDisplayName) ? displayName : translatedDisplayName;
    }

    /// <summary>
    /// Builds a single fixed element from data.actions[0], so the data needs at least one action.
    /// It hides the delete and add buttons and both stretch handles. Setting hasConstantSize makes
    /// SetMinSize and SetMaxSize lock the width at its current value.
    /// </summary>
    public void SetUpAsStartGroup()
    {
        if (deleteButton)
        {
            deleteButton.gameObject.SetActive(false);
        }

        if (addButton)
        {
            addButton.gameObject.SetActive(false);
        }

        AddElement();
        elements[0].Initialize(this, 0, onRefreshInspector);
        elements[0].AssignData(data.actions[0], 0);
        elements[0].SetUpAsStartElement();
        leftStretchHandle.gameObject.SetActive(false);

        if (insertBehindButton)
            insertBehindButton.GetComponent<RectTransform>().SetParent(rect);

        rightStretchHandle.gameObject.SetActive(false);
        hasConstantSize = true;
    }

    //Generates a set of sub-group objects reflecting actions 
    public void GenerateActions(ScheduleActionGroupData data)
    {
        //Add more elements if necessary
        for (int i = elements.Count; i < data.actions.Count; i++)
        {
            // Existing elements are reused; new ones are created only when there are more actions
            // than elements.
            AddElement();
        }

        //Assign data and position to new objects
        for (int i = 0; i < data.actions.Count; i++)
        {
            elements[i].AssignData(data.actions[i], i);

            // A constant-size element keeps its place; the actions after it are still laid out.
            if (elements[i].hasConstantSize)
            {
                continue;
            }

            var rt = elements[i].GetComponent<RectTransform>();
            // Positions are relative to the group's start. For example, with a group start of 100
            // and an action from 130 to 160, x becomes EngineTimeToUISpace(30) and the width is
            // EngineTimeToUISpace(60) minus that.
            var actionStartX = Util.EngineTimeToUISpace(data.actions[i].startTime - data.startTime);
            var actionEndX = Util.EngineTimeToUISpace(data.actions[i].endTime - data.startTime);
            Vector2 pos = new Vector2(actionStartX, 0);
            Vector2 delta = new Vector2(actionEndX - actionStartX, rt.sizeDelta.y);

            rt.anchoredPosition = pos;
            rt.sizeDelta = delta;

            elements[i].gameObject.SetActive(true);
        }

        //Destroy excess objects
        for (int i = data.actions.Count; i < elements.Count; i++)
        {
            // Surplus elements are nulled here and removed after the loop, so indexes don't shift
            // while the loop still runs.
            Destroy(elements[i].gameObject);
            elements[i] = null;
        }

        elements.RemoveAll(e => e == null);

        // Arrange then places any unassigned elements, links neighbours and refreshes the insert
        // and add buttons.
        Arrange();
    }

    /// <summary>
    /// Only elements flagged transformUnassigned, and not of constant size, are repositioned. Each
    /// is placed at the previous element's end and clamped to the group's right edge, never below
    /// minSize. For example, with a group width of 300, the previous end at 250 and a width of 100,
    /// 350 exceeds 300, so the width becomes max(minSize, 50).
    /// </summary>
    public void Arrange()
    {
        //First pass - assign positions
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].transformUnassigned && !elements[i].hasConstantSize)
            {
                RectTransform rt = elements[i].GetComponent<RectTransform>();

                //Put at end of previous
                if (i > 0)
                {
                    rt.anchoredPosition = elements[i - 1].GetEndPoint();
                }

                var width = rt.sizeDelta.x;

                //If going beyond bounds
                if (rt.anchoredPosition.x + rt.sizeDelta.x > rect.sizeDelta.x)
                {
                    //Size so it just reaches bounds. Shouldn't create objects smaller than minsize
                    width = Mathf.Max(elements[i].minSize, rect.sizeDelta.x - rt.anchoredPosition.x);
                }

                if (i < elements.Count)
                {
                    rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
                }
            }

            // The flag is cleared for every element, so each one is auto-placed only once.
            elements[i].transformUnassigned = false;
        }

        //Second pass - assign neighbours and show insert buttons where there is room
        UI_ScheduleActionElement prevElement = null;
        UI_ScheduleActionElement nextElement = null;
        for (int i = 0; i < elements.Count; i++)
        {
            int prevIndex = i - 1;
            int nextIndex = i + 1;

            if (prevIndex >= 0)
            {
                prevElement = elements[prevIndex];
            }

            if (nextIndex <= elements.Count - 1)
            {
                nextElement = elements[nextIndex];
            }
            else
            {
                nextElement = null;
            }

            // Re-initializing with the current i keeps element indexes correct after inserts or
            // deletes shift the list.
            elements[i].AssignNeighbours(prevElement, nextElement);
            if (onRefreshInspector == null) Debug.LogError(name + ": ON REFRESH INSPECTOR IS NULL");
            elements[i].Initialize(this, i, onRefreshInspector);

            if (nextElement != null)
            {
                var currentEnd = elements[i].GetEndPoint();
                var nextStart = nextElement.GetStartPoint();


                // The insert button appears only when the gap exceeds 40 UI units. For example, if
                // the current element ends at 200 and the next starts at 250, the gap is 50, so
                // the button is shown.
                if (nextStart.x - currentEnd.x > 40)
                {
                    //show
                    elements[i].SetInsertButtonActive(true);
                }
                else
                {
                    //hide
                    elements[i].SetInsertButtonActive(false);
                }
            }
            else
            {
                if (insertBehindButton != null)
                {
                    elements[i].SetInsertButtonActive(false);
                }
            }
        }

        UpdateAddButtonPosition();
    }

    public void SelectElement(int actionIndex)
    {
        row.SelectAction(index, actionIndex);
    }

    /// <summary>
    /// The parameter is an action index, not the group index. The action and its element are
    /// removed at the same position, so both lists stay aligned, and Arrange renumbers the rest.
    /// </summary>
    public void DeleteElement(int index)
    {
        data.actions.RemoveAt(index);
        var element = elements[index];
        elements.RemoveAt(index);
        Destroy(element.gameObject);
        Arrange();

        onRefreshInspector();
    }

    #region StretchableElement

    /// <summary>
    /// A group can't shrink past the end of its last action. An empty group has a minimum of 40,
    /// and a constant-size group is locked at its current width.
    /// </summary>
    protected override void SetMinSize()
    {
        if (hasConstantSize)
        {
            minSize = rect.sizeDelta.x;
        }
        else if (elements.Count > 0)
        {
            minSize = elements[elements.Count - 1].GetEndPoint().x;
        }
        else
        {
            minSize = 40;
        }

        minSize = Mathf.Round(minSize);
    }

    /// <summary>
    /// The sign of scaleVector.x records which side is being dragged. A right drag may extend to
    /// the row's right edge: with a row width of 1000 and a start at 300, the maximum is 700. A
    /// left drag may grow until the start reaches 0. If scaleVector.x is zero, maxSize keeps its
    /// previous value.
    /// </summary>
    protected override void SetMaxSize()
    {
        if (hasConstantSize)
        {
            maxSize = rect.sizeDelta.x;
        }
        else if (scaleVector.x > 0)
        {
            maxSize = row.GetComponent<RectTransform>().sizeDelta.x - GetStartPoint().x;
        }
        else if (scaleVector.x < 0)
        {
            maxSize = GetEndPoint().x;
        }

        maxSize = Mathf.Round(maxSize);
    }

    /// <summary>
    /// Called when a child element's transform changes; it re-lays out the siblings and refreshes
    /// the inspector.
    /// </summary>
    public void OnButtonTransformUpdated()
    {
        Arrange();

        onRefreshInspector();
    }


    public override void OnLeftDragStart()
    {
        // The start group can't be stretched from the left.
        if (index == 0)
        {
            return;
        }

        row.SelectGroup(index);
        base.OnLeftDragStart();

        // scaleVector is set after the base call; its sign tells SetMaxSize which side is moving.
        scaleVector = Vector3.left * adjustedScale.x;
    }

    public override void OnRightDragStart()
    {
        row.SelectGroup(index);
        base.OnRightDragStart();

        scaleVector = Vector3.right * adjustedScale.x;

        Debug.Log("Scale vector: " + scaleVector);
    }

    public override void OnLeftDragEnd()
    {
        base.OnLeftDragEnd();

        // Writes the new edges back to the data before the row is notified, so the row sees
        // updated times.
        UpdateTimeData();
        row.OnGroupDragEnd(index);
        UpdateAddButtonPosition();
    }

    public override void OnRightDragEnd()
    {
        base.OnRightDragEnd();

        UpdateTimeData();
        row.OnGroupDragEnd(index);
        UpdateAddButtonPosition();
    }

    /// <summary>
    /// When a neighbour's drag has moved this group, times and the add button are updated without
    /// notifying the row.
    /// </summary>
    protected override void OnDragByNeighbourEnd()
    {
        UpdateAddButtonPosition();
        UpdateTimeData();
    }

    #region Whole Element Drag

    public void OnTopDragStart()
    {
        isDragging = true;
        origMousePos = Input.mousePosition;

        origPos = rect.anchoredPosition;

        // The drag is clamped between the previous neighbour's end and the position where this
        // group's end meets the next group's start. For example, with origPos.x at 200, the end at
        // 300 and the next group starting at 360, maxX is 260. With no next group, the bound is
        // 10000.
        minX = prevNeighbour != null ? prevNeighbour.GetEndPoint().x : 0;
        maxX = nextNeighbour != null ? origPos.x + nextNeighbour.GetStartPoint().x - GetEndPoint().x : 10000;
    }

    public void OnTopDragEnd()
    {
        isDragging = false;
        UpdateTimeData();
        row.OnGroupDragEnd(index);
        UpdateAddButtonPosition();
    }

    #endregion

    /// <summary>
    /// Takes a move delta as the change in mouse position between two frames. Uses delta data to update element positions.
    /// </summary>
    private void ApplyPosition(float xDelta)
    {
        // The screen-pixel delta is scaled by the panel's invertedTimeScale into zoomed UI units;
        // y is forced to 0.
        var newAnchoredPos = rect.anchoredPosition.x + xDelta * panel.invertedTimeScale;
        newAnchoredPos = Mathf.Clamp(newAnchoredPos, minX, maxX);
        rect.anchoredPosition = new Vector2(newAnchoredPos, 0);
    }

    public void UpdateTimeData()
    {
        float oldStartTime = data.startTime;

        // Converts the rect's edges to engine time, minus the schedule's UI offset.
        data.startTime = Util.UISpaceToEngineTime(GetStartPoint().x) - Util.UIScheduleOffsetInEngineTime();
        data.endTime = Util.UISpaceToEngineTime(GetEndPoint().x) - Util.UIScheduleOffsetInEngineTime();
        
        // This will technicaly update data twice, however it is necessary to get delta
        data.RoundTimeToNearestSecond();

        //Edge Case: Show groups without any action elements assigned, such as those included in actor definitions but scheduled at 24 hours.
        if (elements.Count > 0)
        {
            // The delta is taken after rounding. Every action shifts by the same amount and keeps
            // its offset within the group; for example, moving from 3600 to 3660 adds 60 to each
            // action.
            float deltaTime = data.startTime - oldStartTime;

            for (int i = 0; i < data.actions.Count; i++)
            {
                data.actions[i].startTime += deltaTime;
                data.actions[i].endTime += deltaTime;
            }

            // Regenerates the layout so elements sit correctly relative to the new start time.
            GenerateActions(data);
        }
    }
    #endregion

    #region Element interaction

    private UI_ScheduleActionElement AddElement()
    {
        // The element is parented under this group and appended. Callers must initialize it and
        // assign its data.
        var element = Instantiate(template, transform);
        elements.Add(element);
        return element;
    }
    
    /// <summary>
    /// The new element starts at the previous element's end and is trimmed so it doesn't overlap
    /// the next one. This requires an element at index+1. For example, if the new element ends at
    /// 320 and the next starts at 300, the width shrinks by 20.
    /// </summary>
    private UI_ScheduleActionElement InsertElement(int index)
    {
        var element = Instantiate(template, transform);
        
        elements.Insert(index, element);
        element.Initialize(this, index, onRefreshInspector);

        RectTransform rt = element.GetComponent<RectTransform>();
        
        if (index > 0)
        {
            rt.anchoredPosition = elements[index-1].GetEndPoint();
        }
        
        float delta = element.GetEndPoint().x - elements[index + 1].GetStartPoint().x;
        
        if (delta > 0)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x - delta, rt.sizeDelta.y);
        }
        
        return element;
    }

    public void OnAddClicked()
    {
        UI_ScheduleActionElement element = AddElement();
        // Flagged so that Arrange places it after the current last element.
        element.transformUnassigned = true;

        // Passing the current count as the index appends the action, and the element takes the
        // last index.
        ScheduleActionData newAction = this.data.AddAction(Util.UISpaceToEngineTime(element.GetStartPoint().x),
            Util.UISpaceToEngineTime(element.GetEndPoint().x), this.data.actions.Count);

        element.AssignData(newAction, this.data.actions.Count - 1);
        Arrange();

        onRefreshInspector();
    }

    public void OnInsertBehindClicked(int clickedIndex)
    {
        // With fewer than two elements there may be no element after the new slot for
        // InsertElement to trim against, so it appends instead.
        if (clickedIndex == 0 && elements.Count < 2) // special case for strange insert button
        {
            OnAddClicked();
            return;
        }
        
        // The new action goes directly after the clicked one, in both the data and the element
        // list.
        var newIndex = clickedIndex + 1;
        var element = InsertElement(newIndex);
        
        ScheduleActionData newAction = this.data.AddAction(Util.UISpaceToEngineTime(element.GetStartPoint().x),
            Util.UISpaceToEngineTime(element.GetEndPoint().x), newIndex);

        element.AssignData(newAction, newIndex);
        
        Arrange();
    }

    public void UpdateSelectionState(int actionIndex, bool isMatching)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            // Only the element at actionIndex is marked selected, and only when this group
            // matches.
            elements[i].UpdateSelectionState(isMatching && i == actionIndex);
        }

        if (outline)
        {
            outline.enabled = isMatching;
        }
    }

    /// <summary>
    /// Places the add button at the end of the last action and hides it when less than 40 units
    /// remain. For example, with a width of 300 and the last action ending at 280, only 20 remain,
    /// so it is hidden. It does nothing in gameplay.
    /// </summary>
    private void UpdateAddButtonPosition()
    {
        if (GameManager.Mode == GameMode.Gameplay) return;

        Vector2 lastAction = Vector2.zero;

        if (elements.Count > 0)
        {
            lastAction = elements[elements.Count - 1].GetEndPoint();
        }

        if (rect == null) rect = GetComponent<RectTransform>();

        if (rect.sizeDelta.x - lastAction.x < 40)
        {
            addButton.gameObject.SetActive(false);
            return;
        }
        else
        {
            addButton.GetComponent<RectTransform>().anchoredPosition = lastAction;
            addButton.gameObject.SetActive(true);
        }
    }

    public override void AdjustElementsForZoomScale(float z)
    {
        base.AdjustElementsForZoomScale(z);

        if (nameTextParent)
        {
            // The name text width follows the zoomed group width minus padding, but never goes
            // below minSize.
            float width = rect.sizeDelta.x * z - 10 * adjustedScale.x;
            nameTextParent.GetComponent<LayoutElement>().preferredWidth = Mathf.Max(minSize, width);
        }

        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].AdjustElementsForZoomScale(z);
        }
    }

    public void SetInsertButtonActive(bool active)
    {
        if (insertBehindButton != null)
        {
            insertBehindButton.gameObject.SetActive(active);
        }
    }


    public void OnInsertClicked()
    {
        // Insert and delete are handled by the row, which owns the list of groups.
        row.OnInsertBehindClicked(index);
    }

    public void OnDeleteClicked()
    {
        row.DeleteGroup(index);
    }

    #region IPointerClickHandler

    public void OnPointerClick(PointerEventData data)
    {
        // Clicks are ignored while the group is non-interactive. Left selects the group, right
        // opens the context menu, and other buttons do nothing.
        if (selectable != null && !selectable.interactable)
        {
            return;
        }

        switch (data.button)
        {
            case PointerEventData.InputButton.Left:
                row.SelectGroup(index);
                break;
            case PointerEventData.InputButton.Right:
                panel.ShowContextMenu(this);
                break;
        }
    }

    #endregion

    #region Hover

    public void OnPointerEnter(PointerEventData data)
    {
        // The highlight is shown only while interactive, but exit always clears it, so it can't
        // stay on.
        if (selectable && !selectable.interactable)
        {
            return;
        }

        if (highlight)
        {
            highlight.enabled = true;
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (highlight)
        {
            highlight.enabled = false;
        }
    }

    #endregion

    #region Copying

    public void OnCopy()
    {
        // Copy and paste are keyed by actor, schedule and this group's index.
        panel.CopyGroup(actorID, scheduleID, data);
    }

    public void OnPaste(SchedulePasteMode mode)
    {
        panel.PasteGroup(actorID, scheduleID, index, mode);
    }

    #endregion

    //This is used instead of onEndDrag for dragging by side. Transitions between groups need it for continuity.
    protected override void Update()
    {
        if (isDragging)
        {
            // The group moves only once the mouse has left the drag's starting point. The delta is
            // taken from the last frame, so movement accumulates per frame.
            if (Input.mousePosition != origMousePos)
            {
                mouseDelta = Input.mousePosition - lastMousePos;
                ApplyPosition(mouseDelta.x);
            }
        }

        base.Update();
        // Recorded after base.Update so that the next frame's delta starts from this frame's
        // position.
        lastMousePos = Input.mousePosition;
    }

    #endregion
}
