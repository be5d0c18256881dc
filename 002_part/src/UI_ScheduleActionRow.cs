using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One row of the schedule timeline, owning the visual action groups for a single ScheduleData. The
/// groups list is kept in the same order as data.items, so index i in one always matches index i in
/// the other.
/// </summary>
public class UI_ScheduleActionRow : MonoBehaviour
{
    /* Properties */
    private readonly List<UI_ScheduleActionGroup> groups = new List<UI_ScheduleActionGroup>();
    [SerializeField] private UI_ScheduleActionGroup template = null;
    [SerializeField] private Button addButton = null;
    [SerializeField] private Image overlay = null;

    /* Fields */

    ScheduleData data;
    UI_SchedulePanel panel;
    private UnityAction onRefreshInspector;
    private int scheduleIndex;
    private RectTransform rect;
    private LayoutElement layoutElement;
    private float startOffset;
    private RectTransform addButtonTransform;

    /* Methods */
    /// <summary>
    /// Initializes this row with the template data. Called by <see cref="UI_ScheduleActionRowGroup.GenerateRows(ScheduleData, List{ScheduleData}, float)"/> when
    /// instantiating this class.
    /// </summary>
    /// <param name="data">What data this row is representing</param>
    /// <param name="index">The index of this row compared to the other rows</param>
    /// <param name="panel">The <see cref="UI_SchedulePanel"/> that this row is a child of</param>
    /// <param name="onRefreshInspector">An event invoked when the bottom-left scheduling panel should be refreshed.</param>
    /// <param name="width">The width of this row</param>
    public void Initialize(ScheduleData data, int index, UI_SchedulePanel panel, UnityAction onRefreshInspector, float width, float startOffset)
    {
        this.panel = panel;
        scheduleIndex = index;
        this.startOffset = startOffset;

        // The template lives in the row's own hierarchy and is cloned for every group, so it is
        // hidden here to keep it from showing up as an extra group.
        if (template.isActiveAndEnabled)
        {
            template.gameObject.SetActive(false);
        }

        this.data = data;
        this.onRefreshInspector = onRefreshInspector;
        GenerateActions(data, startOffset);

        gameObject.SetActive(true);
        rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);

        // This name is overwritten by GenerateActions above and is reassigned here only after the
        // actions are built.
        name = data.actorID + "'s timeline";

        // In gameplay the add button is hidden at once, but ShowAddButton also refuses to show it
        // again in that mode.
        if (GameManager.Mode == GameMode.Gameplay)
        {
            addButton.gameObject.SetActive(false);
        }
        if (addButton != null)
        {
            addButtonTransform = addButton.GetComponent<RectTransform>();
        }
        layoutElement = GetComponent<LayoutElement>();
    }

    /// <summary>
    /// Disables interaction with all action groups in this row unless it is <paramref name="id"/>
    /// </summary>
    /// <param name="id">The action to leave interactable.</param>
    public UI_ScheduleActionGroup SetActionGroupInteractable(string id)
    {
        UI_ScheduleActionGroup nextGroupToClickOn = null;
        for (int i = 0; i < groups.Count; i++)
        {
            // An empty id means no filter, so every group becomes interactable.
            groups[i].SetInteractive(groups[i].ID == id || id == "");
            // The returned group is the first interactable one in row order, or null if no group
            // matched the id.
            if (nextGroupToClickOn == null && groups[i].Interactable)
            {
                nextGroupToClickOn = groups[i];
            }
        }
        return nextGroupToClickOn;
    }

    /// <summary>
    /// Initialize each action group in this row. Instantiates any action groups missing (if it hasn't already been instantiated) and arranges the
    /// new action groups if any are created through <see cref="Arrange"/>.
    /// </summary>
    /// <param name="data">A <see cref="ScheduleData"/> object which has a list of groups to put in this row</param>
    /// <param name="offset">The offset treated as (0, 0) for the in-editor timeline.</param>
    private void GenerateActions(ScheduleData data, float offset)
    {
        name = data.actorID + " - " + data.scheduleID;
        // if there are more action groups in this data than possible action groups in this scene, instantiate them
        for (int i = groups.Count; i < data.items.Count; i++)
        {
            AddGroup();
        }

        // In editing mode the first group's transform is left as it is here. Arrange also skips
        // index 0, so its position is never driven from startTime.
        for (int i = 0; i < data.items.Count; i++)
        {
            // always generate data for the first action group, but only generate other data when the game is in editing mode.
            if (GameManager.Mode != GameMode.Editing || i > 0)
                AssignTransform(groups[i], data.items[i], offset);
            groups[i].AssignData(data.items[i], data.actorID, data.scheduleID, i, scheduleIndex == 0);
        }

        // Surplus groups are nulled first and then removed in one pass, so indices stay valid
        // while the loop runs.
        for (int i = data.items.Count; i < groups.Count; i++)
        {
            Destroy(groups[i].gameObject);
            groups[i] = null;
        }
        groups.RemoveAll(g => g == null);
        Arrange();
    }

    /// <summary>
    /// Arranges the actions in this row so the add and insert buttons are where they are supposed to be.
    /// </summary>
    private void Arrange()
    {
        // Each group's index is reassigned on every arrange, which keeps it in step with list
        // order after an insert, delete or drag.
        for (int i = 0; i < groups.Count; i++)
        {
            UI_ScheduleActionGroup prevGroup = null;
            UI_ScheduleActionGroup nextGroup = null;

            groups[i].AssignIndex(i);

            // Group 0 keeps its current transform, and only later groups are placed from their
            // data times.
            if (i != 0)
            {
                AssignTransform(groups[i], data.items[i], startOffset);
            }

            if (i >= 1)
            {
                prevGroup = groups[i - 1];
            }
            if (i < groups.Count - 1)
            {
                nextGroup = groups[i + 1];
            }
            groups[i].AssignNeighbours(prevGroup, nextGroup);

            if (nextGroup != null)
            {
                // The gap is measured in row UI units. An insert button only appears where more
                // than 40 units of space separate this group from the next one.
                float gap = nextGroup.GetStartPoint().x - groups[i].GetEndPoint().x;
                groups[i].SetInsertButtonActive(gap > 40);
            }

        }
        UpdateAddButtonPosition();
        // Reapplying the current zoom keeps new or moved groups and the add button scaled the same
        // as the rest.
        OnZoomScaleChanged(panel.timeScale);
    }

    /// <summary>
    /// Re-generates each script action display to reflect any changes to the language and updates the start and end times of action groups.
    /// </summary>
    /// <param name="data"></param>
    public void OnLanguageChange(ScheduleData data)
    {

        // This assumes groups and data.items have the same length. If the data holds more items
        // than there are groups, the out-of-range exception is swallowed and the remaining groups
        // are left as they are.
        try
        {
            for (int i = 0; i < data.items.Count; i++)
            {
                groups[i].OnLanguageChange(data.items[i]);
            }
        }
        catch (System.ArgumentOutOfRangeException)
        {
            // intentionally left blank to handle potential changes in language that decreases the amount of text in a dialogue action or group name, reducing
            // the size of the nodes
        }
    }

    /// <summary>
    /// Assigns a visual position to a UI object from its corresponding raw group data
    /// </summary>
    /// <param name="group"></param>
    /// <param name="data"></param>
    private void AssignTransform(UI_ScheduleActionGroup group, ScheduleActionGroupData data, float startOffset)
    {
        // Engine time converts to UI units at 10 units per time unit. For example, startTime 2 and
        // endTime 5 give x = 20 + startOffset and a width of 30.
        float unitPos = data.startTime * 10f;
        float unitEnd = data.endTime * 10f;
        Vector2 pos = new Vector2(unitPos + startOffset, 0);
        Vector2 size = new Vector2(unitEnd - unitPos, group.rectTransform.sizeDelta.y);
        group.rectTransform.anchoredPosition = pos;
        group.rectTransform.sizeDelta = size;
    }

    /// <summary>
    /// Assigns the sprite of all action groups in this row to their clicked state.
    /// </summary>
    /// <param name="actionGroupIndex">The index of the action group whose index is specified.</param>
    /// <param name="actionIndex">The index specifying which actions to highlight.</param>
    public void UpdateSelectionState(int actionGroupIndex, int actionIndex, bool isMatching)
    {
        for (int i = 0; i < groups.Count; i++)
            groups[i].UpdateSelectionState(actionIndex, isMatching && i == actionGroupIndex);
    }

    public void UpdateSelectionState(string actionGroupID, int actionIndex, bool isMatching)
    {
        for (int i = 0; i < groups.Count; i++)
            groups[i].UpdateSelectionState(actionIndex, isMatching && groups[i].ID == actionGroupID);
    }

    public void UpdateNotificationState(string actionGroupID, bool showNotification)
    {
        for (int i = 0; i < groups.Count; i++)
        {
            // This compares against the GameObject name rather than ID, and only the first match
            // is updated.
            if (groups[i].name == actionGroupID)
            {
                groups[i].IsUpdated = showNotification;
                break;
            }
        }
    }
    /// <summary>
    /// Called by one of this row's action groups when a drag starts. Hides the add button and selects the dragged group.
    /// </summary>
    /// <param name="index"></param>
    public void OnGroupDragStart(int index)
    {
        HideAddButton();
        Vector2 pivotPosition = Vector3.zero;
        // The context menu pivot sits at the group's left edge plus a fraction of its width set by
        // the panel's multiplier. This is reparented to the group's parent so that the local
        // coordinates agree.
        pivotPosition.x = groups[index].rectTransform.localPosition.x + groups[index].rectTransform.sizeDelta.x * panel.contextMenuPivotOffsetMultiplier.x;
        pivotPosition.y = groups[index].rectTransform.localPosition.y;
        panel.contextMenuPivot.parent = groups[index].rectTransform.parent;
        panel.contextMenuPivot.localPosition = pivotPosition;

        panel.OnScheduleActionGroupSelected(data.actorID, scheduleIndex, index, pivotPosition);
    }

    /// <summary>
    /// Called when a drag ends. Selects the dragged group, re-arranges the row and shows the add button again.
    /// </summary>
    /// <param name="index"></param>
    public void OnGroupDragEnd(int index)
    {
        UpdateAddButtonPosition();
        Vector2 pivotPosition = Vector3.zero;
        pivotPosition.x = groups[index].rectTransform.localPosition.x + groups[index].rectTransform.sizeDelta.x * panel.contextMenuPivotOffsetMultiplier.x;
        pivotPosition.y = groups[index].rectTransform.localPosition.y;
        panel.contextMenuPivot.parent = groups[index].rectTransform.parent;
        panel.contextMenuPivot.localPosition = pivotPosition;
        panel.OnScheduleActionGroupSelected(data.actorID, scheduleIndex, index, pivotPosition);
        // Arrange runs after selection so the dragged group's new times position it, followed by
        // its neighbours and the insert buttons.
        Arrange();
        ShowAddButton();
    }

    /// <summary>
    /// Called when the visual scale of the maximum zoom-out amount is changed.
    /// </summary>
    /// <param name="z">The new scale</param>
    public void OnZoomScaleChanged(float z)
    {
        // adjusts the text to be readable even when zooming very far out
        for (int i = 0; i < groups.Count; i++)
            groups[i].AdjustElementsForZoomScale(z);

        // adjusts the add button so that when you zoom out far, the add button is smaller in blocks.
        if (addButton)
        {
            if (addButtonTransform == null)
            {
                addButtonTransform = addButton.GetComponent<RectTransform>();
            }
            // Only the x axis is counter-scaled, so at zoom z the button keeps the same on-screen
            // width. A z of 0 gives an infinite scale.
            addButtonTransform.localScale = new Vector3(1 / z, 1f, 1f);
        }
    }

    /* ------------------ ADD / INSERT GROUP FUNCTIONALITY ------------------ */
    /// <summary>
    /// Adds a new ScriptActionGroup at the end of the list of ScriptActionGroups in this ScheduleActionRow.
    /// </summary>
    /// <returns></returns>
    private UI_ScheduleActionGroup AddGroup()
    {
        var group = Instantiate(template, transform);
        group.Initialize(panel, this, onRefreshInspector);
        groups.Add(group);
        if (groups.Count > 1)
        {
            // A newly appended group starts at the previous group's end, which gives
            // AddNewActionGroupData a start point to convert into time.
            group.rectTransform.anchoredPosition = groups[groups.Count - 2].GetEndPoint();
        }
        return group;
    }

    /// <summary>
    /// Creates a new ScheduleActionGroup in the index given.
    /// </summary>
    /// <param name="index">The index in <see cref="groups"/> to put the new group.</param>
    /// <returns></returns>
    private UI_ScheduleActionGroup InsertGroup(int index)
    {
        var group = Instantiate(template, transform);
        group.Initialize(panel, this, onRefreshInspector);
        groups.Insert(index, group);
        if (index > 0)
        {
            group.rectTransform.anchoredPosition = groups[index - 1].GetEndPoint();
        }

        // If the new group overlaps its successor, its width is shortened by that overlap. A group
        // inserted last has no successor.
        float overlap = index + 1 < groups.Count ? group.GetEndPoint().x - groups[index + 1].GetStartPoint().x : 0;
        if (overlap > 0)
            group.rectTransform.sizeDelta = new Vector2(group.rectTransform.sizeDelta.x - overlap, group.rectTransform.sizeDelta.y);
        return group;
    }

    /// <summary>
    /// Called when the add button is pressed.
    /// </summary>
    public void OnAddClicked()
    {
        AssignNewDataToUIActionGroup(AddGroup(), groups.Count - 1);
        Arrange();
        SelectGroup(groups.Count - 1);
    }

    /// <summary>
    /// Called when an insert button is pressed.
    /// </summary>
    /// <param name="clickedIndex">The index of the insert button that is clicked</param>
    public void OnInsertBehindClicked(int clickedIndex)
    {
        // A new group goes directly after the clicked one, inside the gap whose insert button was
        // shown.
        AssignNewDataToUIActionGroup(InsertGroup(clickedIndex + 1), clickedIndex + 1);
        Arrange();
    }

    /// <summary>
    /// Uses <see cref="AddNewActionGroupData(UI_ScheduleActionGroup, int)"/> with the parameters of <paramref name="index"/> and
    /// <paramref name="group"/> to assign new <see cref="ScheduleActionGroupData"/> to <paramref name="group"/>.
    /// </summary>
    /// <param name="group"></param>
    /// <param name="index"></param>
    /// <seealso cref="AddNewActionGroupData(UI_ScheduleActionGroup, int)"/>
    public void AssignNewDataToUIActionGroup(UI_ScheduleActionGroup group, int index)
    {
        group.AssignData(AddNewActionGroupData(group, index), data.actorID, data.scheduleID, index, scheduleIndex == 0);
        // The first group's time data is not pushed back from the UI.
        if (index != 0)
        {
            group.UpdateTimeData();
        }
    }

    /// <summary>
    /// Uses <see cref="ScheduleData"/> to put new <see cref="ScheduleActionGroupData"/> into our <see cref="data"/>.
    /// </summary>
    /// <param name="group"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public ScheduleActionGroupData AddNewActionGroupData(UI_ScheduleActionGroup group, int index)
    {
        // Start and end times come from the group's UI position converted to engine time, minus
        // the schedule offset. An empty schedule gets the data's own starting group instead.
        if (data.items.Count > 0)
        {
            float s = Chronosight.Util.UISpaceToEngineTime(group.GetStartPoint().x) - Chronosight.Util.UIScheduleOffsetInEngineTime();
            float e = Chronosight.Util.UISpaceToEngineTime(group.GetEndPoint().x) - Chronosight.Util.UIScheduleOffsetInEngineTime();
            return data.AddActionGroupToData(s, e, index);
        }
        else
        {
            return data.AddStartActionGroupToData();
        }
    }

    public UI_ScheduleActionGroup GetGroup(int index)
    {
        return groups[index];
    }

    /// <summary>
    /// Opens the context menu dialog for the given action group, which allows a user to interact with it without double-clicking it.
    /// </summary>
    /// <param name="index">The index of the action group selected</param>
    public void SelectGroup(int index)
    {
        Vector2 pivotPosition = Vector3.zero;
        pivotPosition.x = groups[index].rectTransform.localPosition.x + groups[index].rectTransform.sizeDelta.x * panel.contextMenuPivotOffsetMultiplier.x;
        pivotPosition.y = groups[index].rectTransform.localPosition.y;
        panel.contextMenuPivot.parent = groups[index].rectTransform.parent;
        panel.contextMenuPivot.localPosition = pivotPosition;
        panel.OnScheduleActionGroupSelected(data.actorID, scheduleIndex, index, pivotPosition);
    }

    /// <summary>
    /// Used to select a dialogue action. Called when a dialogue action is double-clicked.
    /// </summary>
    /// <param name="groupIndex"></param>
    /// <param name="actionIndex"></param>
    public void SelectAction(int groupIndex, int actionIndex)
    {
        panel.OnScheduleActionSelected(data.actorID, scheduleIndex, groupIndex, actionIndex);
    }

    public void DeleteGroup(int index)
    {
        Debug.Log("Deleting at " + index);
        // Data and visuals are removed at the same index so the two lists stay aligned before
        // Arrange reindexes them.
        data.items.RemoveAt(index);
        Destroy(groups[index].gameObject);
        groups.RemoveAt(index);
        Arrange();
        onRefreshInspector.Invoke();
    }

    private void ShowAddButton()
    {
        if (GameManager.Mode == GameMode.Gameplay) return;
        addButton.gameObject.SetActive(true);
    }

    private void HideAddButton()
    {
        Debug.Log("<color=red>" + name + "</color>: Hiding add button");
        addButton.gameObject.SetActive(false);
    }

    private void UpdateAddButtonPosition()
    {
        Vector2 end = Vector2.zero;
        // With no groups or no data, the add button goes back to the row origin.
        if (groups.Count > 0 && data.items.Count > 0)
        {
            end = groups[groups.Count - 1].GetEndPoint();
        }
        if (addButtonTransform == null)
        {
            addButtonTransform = addButton.GetComponent<RectTransform>();
        }
        addButtonTransform.anchoredPosition = end;
        ShowAddButton();
    }

    public void SetBottomBufferActive(bool active)
    {
        // Expanded rows get a taller minimum height of 100 instead of 50, which leaves space
        // beneath the groups.
        layoutElement.minHeight = active ? 100 : 50;
    }

    public void SetOverlayActive(bool active, bool allowRaycasts = false)
    {
        if (overlay != false)
        {
            overlay.gameObject.SetActive(active);
            if (active) overlay.rectTransform.SetAsLastSibling();
            overlay.raycastTarget = allowRaycasts;
        }
    }
}
