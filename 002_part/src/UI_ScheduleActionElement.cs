/*
 * Draws one action as a stretchable block inside a schedule group's timeline and keeps its
 * ScheduleActionData times matched to its on-screen extent. After a drag, UpdateData adds the
 * group's start to the block's start and end x and converts them to engine time. It subtracts the
 * level start offset and clamps the times inside the group's own time range. Clicks, deletion and
 * insertion go to the owning group by the element's index; index 0 can't be deleted or dragged
 * from its left edge. An element set up by SetUpAsStartElement keeps a fixed width of 120 and
 * never writes times.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Sirenix.OdinInspector;

public class UI_ScheduleActionElement : StretchableElement, IPointerClickHandler
{
    public bool transformUnassigned = false;
    private int index;

    private UI_ScheduleActionGroup group;
    

    [SerializeField] private RectTransform nameTextParent;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Image selectionImage;
    [SerializeField] private Button insertBehindButton;
    [SerializeField] private Button deleteButton;

    private ScheduleActionData actionData;
    /// <summary>
    /// Invoked after a user drag ends so the inspector shows the new times.
    /// </summary>
    private UnityEngine.Events.UnityAction onRefreshInspector;

    public void Initialize(UI_ScheduleActionGroup group, int index, UnityEngine.Events.UnityAction onRefreshInspector)
    {
        this.group = group;
        this.onRefreshInspector = onRefreshInspector;
        
        // The index is set before UpdateData, which does nothing yet unless AssignData has already
        // run.
        AssignIndex(index);

        UpdateData();

        if(onRefreshInspector == null)
        {
            Debug.LogError("ON REFRESH INSPECTOR IS NULL");
        }

        // element stretching
        this.AllowStretching(GameManager.Mode == GameMode.Editing && !hasConstantSize);

        if (nameTextParent)
        {
            // Each optional child is added to the base class's scaleable list only if it is
            // assigned.
            scaleableRectTransforms.Add(nameTextParent);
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
    }

    public void SetUpAsStartElement()
    {
        if (deleteButton) deleteButton.gameObject.SetActive(false);
        if (insertBehindButton) insertBehindButton.gameObject.SetActive(false);

        leftStretchHandle.gameObject.SetActive(false);
        rightStretchHandle.gameObject.SetActive(false);
        
        if (rect)
        {
            rect.sizeDelta = new Vector2(120.0f, rect.sizeDelta.y);
        }

        // Equal minimum and maximum sizes plus hasConstantSize pin the width, and UpdateData then
        // skips this element.
        minSize = maxSize = 120.0f;
        hasConstantSize = true;
    }

    public void AssignData(ScheduleActionData actionData, int index)
    {
        this.actionData = actionData;

        if (nameText) nameText.text = actionData.label;
        // The GameObject is renamed after the label as well.
        name = actionData.label;
        gameObject.SetActive(true);

        this.index = index;
    }

    public void AssignIndex(int index)
    {
        this.index = index;
        
        if(deleteButton != null)
        {
            // The first action cannot be deleted.
            if (index == 0)
            {
                deleteButton.gameObject.SetActive(false);
            }
            else
            {
                deleteButton.gameObject.SetActive(true);
            }
        }        
    }

    public override void OnLeftDragStart()
    {
        // The first action's left edge stays locked.
        if (index == 0) return;

        base.OnLeftDragStart();
        scaleVector = adjustedScale.x * Vector3.left;
    }

    public override void OnRightDragStart()
    {
        base.OnRightDragStart();
        scaleVector = adjustedScale.x * Vector3.right;
    }

    public override void OnLeftDragEnd()
    {
        base.OnLeftDragEnd();
        // The group updates first, then UpdateData reads the new positions, and the inspector
        // refreshes last.
        group.OnButtonTransformUpdated();
        UpdateData();

        onRefreshInspector();
    }

    public override void OnRightDragEnd()
    {
        base.OnRightDragEnd();
        group.OnButtonTransformUpdated();
        UpdateData();

        onRefreshInspector();
    }

    protected override void OnDragByNeighbourEnd()
    {
        base.OnDragByNeighbourEnd();
        // When a neighbour's drag moves it, the element rewrites its times but calls neither the
        // group nor the inspector refresh.
        UpdateData();
    }

    public override void AdjustElementsForZoomScale(float z)
    {
        base.AdjustElementsForZoomScale(z);

        if (nameTextParent)
        {
            if(rect == null)
            {
                rect = GetComponent<RectTransform>();
            }
            // The label width follows the zoomed block width minus a 10-unit margin scaled by
            // adjustedScale, and never drops below minSize. For example, width 200, zoom 0.5 and
            // scale 1 give 90, which is raised to minSize if that is larger.
            float textWidth = rect.sizeDelta.x * z - 10.0f * adjustedScale.x;

            nameTextParent.GetComponent<LayoutElement>().preferredWidth = Mathf.Max(minSize, textWidth);
        }
    }

    public void UpdateSelectionState(bool isSelected)
    {
        selectionImage.enabled = isSelected;
    }

    void UpdateData()
    {
        if (actionData == null) return;
        if (group == null) return;
        if (hasConstantSize) return;

        // Positions are converted to engine time and made relative to the level start.
        float levelStartTime = Chronosight.Util.UIScheduleOffsetInEngineTime();

        // update this action's data within the group
        actionData.startTime = Chronosight.Util.UISpaceToEngineTime(group.GetStartPoint().x + GetStartPoint().x) - levelStartTime;
        // The start can't precede the group's start and the end can't pass the group's end; for
        // example, a computed start of 3.2 in a group starting at 4 becomes 4.
        actionData.startTime = Mathf.Max(actionData.startTime, group.data.startTime);

        actionData.endTime = Chronosight.Util.UISpaceToEngineTime(group.GetStartPoint().x + GetEndPoint().x) - levelStartTime;
        actionData.endTime = Mathf.Min(actionData.endTime, group.data.endTime);
    }

    #region Element Scaling & Adjustment
    protected override void SetMinSize()
    {
        // don't stretch elements that don't move/scale
        if(hasConstantSize)
        {
            // Fixed elements pin their minimum and maximum to their current width.
            minSize = rect.sizeDelta.x;
        }
        else
            base.SetMinSize();
    }

    protected override void SetMaxSize()
    {
        // don't stretch elements that don't move/scale
        if (hasConstantSize)
        {
            maxSize = rect.sizeDelta.x;
        }
        else if (scaleVector.x > 0)
        {
            // When dragging right, the width may grow up to the group's right edge; a group from
            // 100 to 600 with the element starting at 50 allows 450.
            maxSize = group.GetEndPoint().x - (group.GetStartPoint().x + GetStartPoint().x);
        }
        else if (scaleVector.x < 0)
        {
            // When dragging left, the width is capped at the element's end x, so the left edge
            // stops at 0 in the same coordinates.
            maxSize = GetEndPoint().x;
        }
    }
    #endregion

    public void OnDeleteClicked()
    {
        group.DeleteElement(index);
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
        group.OnInsertBehindClicked(index);
    }

    public void OnPointerClick(PointerEventData data)
    {
        switch (data.button)
        {
            // Only a left click selects the element; other buttons are ignored.
            case PointerEventData.InputButton.Left:
                {
                    group.SelectElement(index);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
}
