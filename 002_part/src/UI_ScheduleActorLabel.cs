/*
 * Builds and keeps up to date one collapsible row in the schedule panel for a recordable actor or
 * object, with one child section per entry in the schedule controller's scheduleDataList.
 * InitializeForActor or InitializeForObject stores the name, ID and references, then Initialize
 * creates the sections, sets the toggles and the collapse state, and shows the row only if the
 * schedule controller is visible. Each section gets the controller's setters and this row's edit
 * handlers as callbacks. Those handlers change the controller and then ask the panel to refresh by
 * ID. Outside edit mode, collapsing decides which schedule sections are visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UI_ScheduleActorLabel : UI_Collapsable
{
    #region Fields

    /// <summary>
    /// Shown only while the row is collapsed in editing mode.
    /// </summary>
    [SerializeField]
    protected RectTransform mainSection = null;
    [SerializeField]
    protected UI_ScheduleActorLabelSection labelSectionTemplate = null;
    [SerializeField]
    protected TextMeshProUGUI nameLabel = null;
    [SerializeField]
    protected Toggle recordingToggle = null;
    [SerializeField]
    protected TextMeshProUGUI recordingToggleLabel = null;
    [SerializeField]
    protected Toggle losToggle = null;
    [SerializeField]
    protected Toggle waypointToggle = null;
    /// <summary>
    /// Kept as the last child of the row after sections are added, and hidden while the row is
    /// collapsed.
    /// </summary>
    [SerializeField]
    protected RectTransform addButton = null;
    [SerializeField]
    protected Image colourFlag = null;

    /// <summary>
    /// Used for the name label when the row is primary; it is also copied to the active section and
    /// to the recording toggle label.
    /// </summary>
    [SerializeField]
    protected Color32 primaryScheduleColor;
    [SerializeField]
    protected Color32 normalColor;

    private LevelController lc = null;

    // Properties provided to Panel
    private UI_SchedulePanel panel = null;
    private string _id = null;

    /// <summary>
    /// Stays null for rows built from an object, so the LOS, waypoint and colour widgets stay
    /// hidden and the display name falls back to ID.
    /// </summary>
    private RecordableActor actor = null;
    private LocalTimeline time = null;
    private ScheduleController scheduleController = null;

    private RectTransform rect = null;

    /// <summary>
    /// Same length and order as collapsableSections, so one index names a schedule, its section
    /// component and its GameObject.
    /// </summary>
    private List<UI_ScheduleActorLabelSection> sections = new List<UI_ScheduleActorLabelSection>();

    private bool init = false;
    /// <summary>
    /// While set, SwitchTestimony does nothing.
    /// </summary>
    private bool isPrimary = false;
    private string displayName = null;

    #endregion Fields

    #region Properties

    public string ID { get => _id; set => _id = value; }

    #endregion Properties

    #region Methods

    public void InitializeForActor(LevelController lc, UI_SchedulePanel panel, RecordableActor actor)
    {
        // The actor must be set before Initialize, because GenerateSchedules and
        // UpdateButtonAndToggleStates read it.
        this.actor = actor;
        AssignIdAndName(actor.gameObject);
        AssignReferences(lc, actor.scheduleController, actor.time, panel);

        Initialize();
    }

    public void InitializeForObject(LevelController lc, UI_SchedulePanel panel, RecordableObjectController _object)
    {
        AssignIdAndName(_object.gameObject);
        AssignReferences(lc, _object.scheduleController, _object.time, panel);

        Initialize();
    }

    /// <summary>
    /// init is set once the sections exist, so UpdateCollapseState, which base code may call
    /// earlier, returns until then.
    /// </summary>
    private void Initialize()
    {
        GenerateSchedules();
        init = true;

        UpdateButtonAndToggleStates();
        UpdateCollapseState();
        // Deactivating comes after building, so hidden rows still hold fully initialized sections.
        gameObject.SetActive(scheduleController.isVisible);
    }

    private void AssignIdAndName(GameObject go)
    {
        // For example, a GameObject named "Guard" gives the label object "Guard (Label)", while ID
        // and the shown name stay "Guard".
        name = go.name + " (Label)";
        nameLabel.text = go.name;
        ID = go.name;
    }

    private void AssignReferences(LevelController lc, ScheduleController scheduleController, LocalTimeline timeline, UI_SchedulePanel panel)
    {
        // New sections are created under this transform.
        rect = GetComponent<RectTransform>();

        this.lc = lc;
        this.scheduleController = scheduleController;
        this.panel = panel;
        time = timeline;
    }

    /// <summary>
    /// Reconciles the section list with scheduleDataList: creates missing sections, re-initializes
    /// all of them, then destroys the extras. For example, 3 existing sections with a list of 1
    /// destroys sections 1 and 2, and 1 section with a list of 4 creates 3 more. A null
    /// scheduleDataList leaves the sections as they are.
    /// </summary>
    public void GenerateSchedules()
    {
        if (labelSectionTemplate == null)
        {
            return;
        }

        if (scheduleController.scheduleDataList == null)
        {
            Debug.Log(scheduleController.name + ": Schedules list is null!");
            return;
        }

        // Add the schedule labels until we have enough
        UI_ScheduleActorLabelSection item;
        // Starts at the current count, so only the missing sections are created. This relies on
        // collapsableSections and sections having the same length.
        for (int i = collapsableSections.Count; i < scheduleController.scheduleDataList.Count; ++i)
        {
            item = Instantiate(labelSectionTemplate, rect);
            collapsableSections.Add(item.gameObject);
            sections.Add(item);
        }

        // Initialize each of the label sections with schedule data
        displayName = (actor ? actor.GetDisplayName() : ID);
        for (int i = 0; i < scheduleController.scheduleDataList.Count; ++i)
        {
            sections[i].Initialize(scheduleController.scheduleDataList[i].scheduleID,
                                   displayName,
                                   scheduleController.scheduleDataList[i].witnessID,
                                   i,
                                   scheduleController.scheduleDataList[i].reuseSnapshot,
                                   scheduleController.scheduleDataList[i].snapshotIndex,
                                   scheduleController.scheduleIndex,
                                   scheduleController.ScheduleWithIdExists,
                                   scheduleController.SetIndex,
                                   scheduleController.SetScheduleID,
                                   scheduleController.SetWitnessID,
                                   scheduleController.SetSnapshotIndex,
                                   OnDuplicateSchedule,
                                   OnDeleteSchedule,
                                   OnDeleteSnapshot,
                                   OnReuseToggle,
                                   OnShiftScheduleIndex);

            // Passing the last index lets the first section disable its up button and the last
            // section disable its down button.
            sections[i].UpdateButtonScheduleShiftButtonState(scheduleController.scheduleDataList.Count - 1);
        }

        // Destroy leftover collapsable game objects
        for (int i = scheduleController.scheduleDataList.Count; i < collapsableSections.Count; ++i)
        {
            Destroy(collapsableSections[i]);
            // Entries are set to null rather than removed, so the loop indices stay valid; the
            // nulls are removed just below.
            collapsableSections[i] = null;
            sections[i] = null;
        }

        // Clean lists
        collapsableSections.RemoveAll(c => c == null);
        sections.RemoveAll(s => s == null);

        // Move add button to last sibling
        if (addButton)
        {
            // New sections are appended after the add button, so it is moved back to the end.
            addButton.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Sets every section's name to the actor's display name, or to ID for objects, whatever the
    /// game mode.
    /// </summary>
    public void OnLanguageChange()
    {
        for (int i = 0; i < sections.Count; i++)
        {
            sections[i].SetNameText(actor ? actor.GetDisplayName() : ID);
        }
    }

    #region UI/Editing

    private void UpdateButtonAndToggleStates()
    {
        // Edit controls appear only in editing mode, and the LOS, waypoint and colour controls
        // also need an actor. The colour flag takes the waypoint colour only when a waypoint
        // controller exists.
        bool editing = GameManager.Mode == GameMode.Editing;
        bool havingActor = actor != null;

        if (expandButton)
        {
            expandButton.SetActive(editing);
        }
        if (collapseButton)
        {
            collapseButton.SetActive(editing);
        }
        if (recordingToggle)
        {
            recordingToggle.gameObject.SetActive(editing);
            recordingToggle.isOn = time.allowRecording;
        }
        if (losToggle)
        {
            losToggle.gameObject.SetActive(editing && havingActor);
        }
        if (waypointToggle)
        {
            waypointToggle.gameObject.SetActive(editing && havingActor);
        }
        if (colourFlag)
        {
            colourFlag.gameObject.SetActive(editing && havingActor);
            if (havingActor && actor.waypointController != null)
                colourFlag.color = actor.waypointController.colour;
        }

    }

    /// <summary>
    /// Outside editing, a section whose schedule has no witness, or any section while the row is
    /// collapsed, is shown only if it is the active schedule. In an expanded row, a section with a
    /// witness is shown only once that witness actor exists and has seen this one. For example,
    /// with scheduleIndex 0 and section 1 having witness "W", section 1 shows only if
    /// lc.GetAIActor("W") is non-null and hasBeenSeen. In editing mode the base class decides.
    /// </summary>
    protected override void UpdateCollapseState()
    {
        // This can be called before initialization.
        if (!init)
        {
            return;
        }

        if (GameManager.Mode != GameMode.Editing)
        {
            RecordableActor witnessActor;

            for (int i = 0; i < collapsableSections.Count; ++i)
            {
                // Indexes scheduleDataList by section index, so the two must match, as
                // GenerateSchedules keeps them.
                bool expandedWithWitness = !string.IsNullOrEmpty(scheduleController.scheduleDataList[i].witnessID) && !isCollapsed;
                if (!expandedWithWitness)
                {
                    collapsableSections[i].gameObject.SetActive(scheduleController.scheduleIndex == i);
                }
                else
                {
                    witnessActor = lc.GetAIActor(scheduleController.scheduleDataList[i].witnessID);

                    // Hide section until witness has seen the actor
                    if (witnessActor != null && witnessActor.GetTestimonyData().hasBeenSeen)
                    {
                        collapsableSections[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        collapsableSections[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            base.UpdateCollapseState();
        }

        if (collapseButton != null)
        {
            collapseButton.SetActive(!isCollapsed);
        }
        if (expandButton != null)
        {
            expandButton.SetActive(isCollapsed);
        }
        if (addButton != null)
        {
            addButton.gameObject.SetActive(!isCollapsed);
        }
        if (mainSection)
        {
            // The main section appears only for a collapsed row in editing mode, so it is hidden
            // in an expanded row.
            mainSection.gameObject.SetActive(isCollapsed && GameManager.Mode == GameMode.Editing);
        }

        // The panel is told the state on every call, not only on changes.
        if (isCollapsed)
        {
            panel.OnScheduleActorCollapse(ID);
        }
        else
        {
            panel.OnScheduleActorExpand(ID);
        }
    }
    #endregion UI/Editing

    #region Event Listeners

    /// <summary>
    /// Each handler in this region follows the same order: it changes the schedule controller, then
    /// asks the panel to refresh this row by ID.
    /// </summary>
    public void SetScheduleActive(int index)
    {
        scheduleController.SetIndex(index);

        panel.OnRefreshAll(ID);
    }

    public void OnAddScheduleData()
    {
        scheduleController.AddNewSchedule();

        panel.OnRefreshAll(ID);
    }

    /// <summary>
    /// Passed to every section in GenerateSchedules, which calls it with that section's index.
    /// </summary>
    public void OnDuplicateSchedule(int index)
    {
        scheduleController.DuplicateScheduleAtIndex(index);

        panel.OnRefreshAll(ID);
    }

    public void OnDeleteSchedule(int index)
    {
        scheduleController.DeleteScheduleAtIndex(index);

        panel.OnRefreshAll(ID);
    }

    public void OnDeleteSnapshot(int index)
    {
        scheduleController.DeleteSnapshotAtIndex(index);

        panel.OnRefreshAll(ID);
    }

    public void OnReuseToggle(int scheduleIndex, bool reuse)
    {
        scheduleController.SetSnapshotReuse(scheduleIndex, reuse);

        panel.OnRefreshAll(ID);
    }

    public void OnShiftScheduleIndex(int curScheduleIndex, int newScheduleIndex)
    {
        scheduleController.ShiftScheduleIndex(curScheduleIndex, newScheduleIndex);

        panel.OnRefreshAll(ID);
    }

    /// <summary>
    ///     Only used when schedule active state is toggled. Does not fully
    ///     refresh the panel.
    /// </summary>
    public void RefreshActiveState()
    {
        // Updates only the active toggles to match scheduleIndex, without rebuilding sections.
        for (int i = 0; i < sections.Count; i++)
        {
            sections[i].UpdateToggleState(scheduleController.scheduleIndex == i);
        }
    }
    #endregion Event Listeners

    #region LOS, Waypoint and Recording
    /// <summary>
    /// Requires at least one section. Only the first section's button is affected.
    /// </summary>
    public void AllowSwitchTestimony(bool active)
    {
        // First schedule defines the testimony
        sections[0].SetInteractable(active);
    }

    public bool IsTestimonySwitchAlloed()
    {
        return sections[0].IsInteractable();
    }

    /// <summary>
    /// Recording and primary highlighting are switched together. The label colour is copied after
    /// SetPrimarySchedule has set nameLabel.color.
    /// </summary>
    public void SetRecordingActive(bool active)
    {
        time.AllowRecording(active);
        SetPrimarySchedule(active);

        if (recordingToggle != null)
        {
            recordingToggleLabel.color = nameLabel.color;
        }
    }

    public void SetLOSActive(bool active)
    {
        // Needs a non-null actor. The controls that call this are hidden for object rows.
        actor.SetLOSForTestimony(active);
    }

    public void SetWaypointVisible(bool visible)
    {
        actor.SetWaypointVisibility(visible);
    }

    #endregion LOS, Waypoint and Recording

    #region Misc
    public void SetPrimarySchedule(bool isPrimarySchedule)
    {
        isPrimary = isPrimarySchedule;
        ApplyHighlightedColor(isPrimarySchedule);
    }

    public void ApplyHighlightedColor(bool isHighlighted)
    {
        // Only the section at the active scheduleIndex gets the colour and the primary sprite. The
        // other sections keep whatever they had before.
        nameLabel.color = (isHighlighted ? primaryScheduleColor : normalColor);

        sections[scheduleController.scheduleIndex].SetNameColor(nameLabel.color);
        sections[scheduleController.scheduleIndex].SetPrimary(isHighlighted);
    }

    public void SwitchTestimony()
    {
        // A row that is already primary does not ask the panel to switch.
        if (isPrimary)
        {
            return;
        }

        panel.SwitchTestimony(actor);
    }
    #endregion Misc

    #endregion Methods
}
