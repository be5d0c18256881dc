using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A container for all schedule rows belonging to one actor. Row 0 is the main timeline and later
/// rows follow scheduleDataList order.
/// </summary>
public class UI_ScheduleActionRowGroup : MonoBehaviour, ICollapsable
{
    [SerializeField] private RectTransform topBuffer;
    [SerializeField] private RectTransform bottomBuffer;
    [SerializeField] private UI_ScheduleActionRow rowTemplate;

    private readonly List<UI_ScheduleActionRow> rows = new List<UI_ScheduleActionRow>();
    private UI_SchedulePanel panel;
    private UnityAction onRefreshInspector;
    private ScheduleController schedule;
    private List<ScheduleController> allSchedules;
    private bool isCollapsed = false;
    /// <summary>
    /// This throws if no rows have been generated yet.
    /// </summary>
    public UI_ScheduleActionRow FirstRow { get => rows[0]; }

    public RectTransform Rect { get; private set; }

    public void Initialize(ScheduleController schedule, List<ScheduleController> allSchedules, UI_SchedulePanel panel, UnityAction onRefreshInspector, float width, float offset)
    {
        this.schedule = schedule;
        // A copy is made, so later changes to the caller's list are not seen by the witness
        // lookups.
        this.allSchedules = new List<ScheduleController>();
        for(int i = 0; i < allSchedules.Count; i++)
            this.allSchedules.Add(allSchedules[i]);
        Rect = GetComponent<RectTransform>();
        Rect.sizeDelta = new Vector2(width, Rect.sizeDelta.y);
        this.onRefreshInspector = onRefreshInspector;
        this.panel = panel;
        // With a null schedule the group is only sized, and no rows are made.
        if (schedule == null)
        {
            return;
        }
        name = schedule.name;
        GenerateRows(schedule.MainTimeline, schedule.scheduleDataList, offset);
        // Rows are named after the actor ID of the first schedule entry. The selection and
        // notification methods compare against this name.
        name = schedule.scheduleDataList[0].actorID;
        gameObject.SetActive(schedule.isVisible);
        UpdateCollapsedState();
    }

    /// <summary>
    /// Generates the rows in this row group.
    /// The main timeline is placed as the first index of the parameter <paramref name="list"/>, which is different from
    /// the list contained in
    /// each ScheduleController.
    /// </summary>
    /// <param name="list">The list of all schedule data</param>
    /// <see cref="UI_ScheduleActionRow.GenerateActions(ScheduleData, float)"/>
    public void GenerateRows(ScheduleData mainTimeline, List<ScheduleData> list, float startOffset)
    {
        // if number of rows in this group is less than the number of ScheduleData items, create more rows.
        for (int i = rows.Count; i < list.Count; i++)
        {
            AddRow();
        }

        for (int i = 0; i < list.Count; i++)
        {
            // In gameplay, row 0 displays the main timeline instead of the first stored schedule.
            if (GameManager.Mode == GameMode.Gameplay && i == 0)
            {
                rows[i].Initialize(mainTimeline, i, panel, onRefreshInspector, Rect.sizeDelta.x, startOffset);
            }
            else
            {
                rows[i].Initialize(list[i], i, panel, onRefreshInspector, Rect.sizeDelta.x, startOffset);
            }
        }

        for (int i = list.Count; i < rows.Count; i++)
        {
            Destroy(rows[i].gameObject);
            rows[i] = null;
        }
        rows.RemoveAll(g => g == null);
        // The bottom buffer is kept as the last child so that it stays below every row in the
        // layout.
        bottomBuffer.SetAsLastSibling();
    }

    /// <summary>
    /// Called by <see cref="UI_SchedulePanel.Start"/> and <see cref="UI_SchedulePanel.Update"/> instead of 
    /// <see cref="GenerateRows(ScheduleData, List{ScheduleData}, float)"/> when in gameplay mode. A lighter version of the method.
    /// </summary>
    /// <param name="mainTimeline"></param>
    /// <param name="schedule"></param>
    /// <param name="offset"></param>
    public void GenerateRow(ScheduleData mainTimeline, ScheduleData schedule, float startOffset)
    {
        if (rows.Count == 0)
        {
            AddRow();
        }
        // Only the first row is refreshed, and any other rows keep their previous state.
        rows[0].Initialize(mainTimeline, 0, panel, onRefreshInspector, Rect.sizeDelta.x, startOffset);

        bottomBuffer.SetAsLastSibling();
    }

    public void OnLanguageChange(ScheduleController scheduleController)
    {
        // re-generate main timeline
        rows[0].OnLanguageChange(scheduleController.activeTimelineData);
        for (int i = 1; i < rows.Count; i++)
        {
            rows[i].OnLanguageChange(scheduleController.scheduleDataList[i]);
        }
    }

    /// <summary>
    /// Adds a row to this row group. Instantiates a new row based on template
    /// </summary>
    public void AddRow()
    {
        rows.Add(Instantiate(rowTemplate, Rect));
    }

    /// <summary>
    /// Called by the ActorInspector when the back arrow is pressed.
    /// </summary>
    public void OnCollapse()
    {
        isCollapsed = true;
        UpdateCollapsedState();
    }

    /// <summary>
    /// Called by the ActorInspector when the timeline is clicked, and when the back arrow is pressed.
    /// </summary>
    public void OnExpand()
    {
        isCollapsed = false;
        UpdateCollapsedState();
    }

    private void UpdateCollapsedState()
    {
        if (GameManager.Mode == GameMode.Editing)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                // When collapsed in editing mode, only the row at the schedule's current index
                // stays visible.
                rows[i].gameObject.SetActive(!isCollapsed || schedule.scheduleIndex == i);
                rows[i].SetBottomBufferActive(!isCollapsed);
            }

            if (topBuffer != null)
                topBuffer.gameObject.SetActive(!isCollapsed);
            if (bottomBuffer != null)
                bottomBuffer.gameObject.SetActive(!isCollapsed);
        }
        else
        {
            for (int i = 0; i < rows.Count; i++)
            {
                // In play, a row tied to a witness is shown only when expanded and after that
                // witness's testimony has been seen. All other rows show only if they are the
                // current schedule index.
                if (!string.IsNullOrEmpty(schedule.scheduleDataList[i].witnessID) && !isCollapsed)
                {
                    // Witnesses are matched by the actor ID of their first schedule entry.
                    ScheduleController witness = allSchedules.Find(a => a.scheduleDataList[0].actorID == schedule.scheduleDataList[i].witnessID);

                    if (witness != null && witness.GetRecordableActor().GetTestimonyData().hasBeenSeen)
                    {
                        rows[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        rows[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    rows[i].gameObject.SetActive(schedule.scheduleIndex == i);
                }
            }
        }
    }

    /// <summary>
    /// Gets the action group specified by the indices.
    /// </summary>
    /// <param name="scheduleIndex">The index of the row within this row group</param>
    /// <param name="actionGroupIndex">The index of the action group within <paramref name="scheduleIndex"/></param>
    /// <returns></returns>
    public UI_ScheduleActionGroup GetActionGroup(int scheduleIndex, int actionGroupIndex)
    {
        // This equals returning rows[scheduleIndex] when that index is in range, and null
        // otherwise.
        for (int i = 0; i < rows.Count; i++)
        {
            if (scheduleIndex == i)
            {
                return rows[i].GetGroup(actionGroupIndex);
            }
        }
        return null;
    }

    /// <summary>
    /// Sets all rows in this row group to appear unclicked except the action group specified by the index parameters.
    /// </summary>
    /// <param name="scheduleIndex">The index of the row within this row group</param>
    /// <param name="actionGroupIndex">The index of the action group within <paramref name="scheduleIndex"/></param>
    /// <param name="actionIndex">The index of the action within the action group</param>
    public void UpdateSelectionState(string actorID, int scheduleIndex, int actionGroupIndex, int actionIndex)
    {
        // prevent selecting a minigame cutscene action group on the wrong actor
        bool satisfiesActorID = name == actorID;
        bool isMatching = false;

        for (int i = 0; i < rows.Count; i++)
        {
            isMatching = scheduleIndex == i;
            rows[i].UpdateSelectionState(actionGroupIndex, actionIndex, isMatching && satisfiesActorID);
        }
    }

    public void UpdateSelectionState(string actorID, int scheduleIndex, string actionGroupID, int actionIndex)
    {
        // prevent selecting a minigame cutscene action group on the wrong actor
        bool satisfiesActorID = name == actorID;
        bool isMatching = false;

        for (int i = 0; i < rows.Count; i++)
        {
            isMatching = scheduleIndex == i;
            rows[i].UpdateSelectionState(actionGroupID, actionIndex, isMatching && satisfiesActorID);
        }
    }

    public void UpdateNotificationState(string actorID, string actionGroupID, bool showNotification)
    {
        if (name != actorID)
        {
            return;
        }
        // Notifications only reach the first row.
        rows[0].UpdateNotificationState(actionGroupID, showNotification);

    }

    /// <summary>
    /// Runs <see cref="UI_ScheduleActionRow.OnZoomScaleChanged(float)"/> for each row in this row group.
    /// </summary>
    /// <param name="z">The zoom done</param>
    public void OnZoomScaleChanged(float z)
    {
        for (int i = 0; i < rows.Count; i++)
            rows[i].OnZoomScaleChanged(z);
    }

    /// <summary>
    /// This counts rows whose own active flag is set, regardless of whether their parents are
    /// active.
    /// </summary>
    public int GetActiveRowCount()
    {
        int res = 0;
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows[i].gameObject.activeSelf)
                res++;
        }
        return res;
    }
}
