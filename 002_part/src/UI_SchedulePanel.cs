using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Chronos;
using Rewired;

/// <summary>
/// Manages the schedule panel UI: actor labels, action rows, time markers and schedule tooltips.
/// </summary>
public class UI_SchedulePanel : BasePanel, IGridHandler {

	// constants for positioning
	public const float PANEL_MIN_HEIGHT = 175f;					// Minimum height of the panel =  height of single actor + margins
	public const float SCHEDULE_ROW_HEIGHT = 50f;				// height of a single row
	public const float BOTTOM_MARGIN_HEIGHT = 30f;				// margin below the last row in the panel
	public const float MARKER_MAX_SPEED = 10f;					// speed of the audio controller's scrub speed parameter cap
	private float schedulePanelOffset = 0f;						// Amount of horizontal screen space, at 1920px wide, occupied by the left hand side
	private float scheduleViewOffset;							// Horizontal pan offset of the action rows
	public bool supportDynamicHeight;							// Whether the panel resizes to fit the visible rows
	private int rowsToShow;										// Number of rows currently shown
	private float scheduleRowOffset;							// Horizontal offset of the schedule rows

	public static float MIN_DRAG_TIME = 0.05f;

	[UnityEngine.SerializeField] protected UI_ScheduleContextMenuPanel contextMenu;		// Reference to context menu popup panel (which appears when right-clicking an action group)
	[SerializeField] private bool addStartMarker = false;		// Whether or not to render the start marker

	[SerializeField] private UI_ScheduleActionGroupInspector inspector;		// Inspector panel
	[SerializeField] private UnityEngine.UI.ScrollRect actorColumn;		// Scroll rect for left side names column		// actor col and main col scroll independently
	[SerializeField] private UnityEngine.UI.ScrollRect mainColumn;		// Scroll rect for the main row with time markers // can switch on and off for synch
	[SerializeField] private RectTransform mainColumnBottomBuffer;		// buffer space in the schedule panel's main column to allow scrolling down further if zoomed in high

	[SerializeField] private UI_ScheduleTimeRow timeRow;		// Reference to the timerow
	public RectTransform contextMenuPivot;						// pivot of the context menu for positioning when right clicking
	public Vector2 contextMenuPivotOffsetMultiplier;			// offset of the context menu based on the row size, multiplied by the row index

	// Time Markers
	[SerializeField] private GameObject curTimeParent;				// Parent gameobject for the current time marker
	[SerializeField] private UI_ScheduleCurTimeMarker curTimeMarker;			// reference to the UI element for current engine time UI marker
	[SerializeField] private UI_ScheduleCurTimeMarker targetTimeMarker;			// Reference to the target time UI marker - the position for the current time marker to sync to
	[SerializeField] private UI_ScheduleCurTimeMarker timeSpanStartMarker;	// UI element for the span start marker (can be null if only current time marker wanted
	[SerializeField] private UI_ScheduleCurTimeMarker timeSpanEndMarker;		// UI element for the span end marker (can be null if only current time marker wanted
	[SerializeField] private UnityEngine.UI.Image timeSpanHighlight;			// Highlight around the time region which lies between the two span markers
	public float timeSpanStartTime = 0f;			// Custom engine time for time span start marker
	public float timeSpanEndTime = 0f;				// Custom engine time for time span end marker

	[SerializeField] private UI_ScheduleActorLabel actorElementTemplate;		// Prefab for label elements (actor names)
	[SerializeField] private RectTransform actorElementParent;		// Rect transform parent for label elements
	private readonly List<UI_ScheduleLineRenderer> lines = new List<UI_ScheduleLineRenderer>();			// List of chronolines between actor actions
	private readonly List<UI_ScheduleActorLabel> labelElements = new List<UI_ScheduleActorLabel>();		// List holding instantiated actor name elements
	private readonly List<UI_ScheduleActionRowGroup> rowGroups = new List<UI_ScheduleActionRowGroup>();	// List holding instantiated collapsable row holders (one for each schedule actor)
	private readonly List<ScheduleController> schedules = new List<ScheduleController>();		// List of schedule controllers
	private readonly List<ActorScheduleController> actors = new List<ActorScheduleController>();
	private readonly List<RecordableObjectController> objects = new List<RecordableObjectController>();

	[UnityEngine.SerializeField] private UI_ScheduleActionRowGroup actionRowGroupTemplate;		// Prefab for collapsable row holders
	[UnityEngine.SerializeField] private RectTransform actionRowParent;		// Rect transform parent for row groups
	[SerializeField] private UI_ScheduleLineRenderer lineRendererTemplate;	// Prefab for schedule line renderder (future extension to show chronolines between actor actions)
	[SerializeField] private RectTransform lineParent;		// Rect transform parent for line renderers

	[SerializeField] private UnityEngine.UI.Image[] lockedRowGroups;		// Empty rows to show on gameplay controller to represent unknown schedule rows

	[SerializeField] UnityEngine.UI.Button showTestimonyScheduleButton;		// Button in gameplay controller to switch between different testimonies
	[SerializeField] UnityEngine.UI.Button showCombinedScheduleButton;		// button in gameplay controller to switch to the combined timeline (all testimonies at once)
	[SerializeField] UI_PopUp combinedSchedulePopup;		// Popup alert that displays when the combined schedule is loaded 

	[SerializeField] private UnityEngine.UI.Slider zoomSlider;		// Slider at the bottom of the schedule panel to control zoom level in the editor

	private UI_ScheduleCurTimeMarker activeTimeMarker;			// Whichever time marker the player is dragging
	[SerializeField] private bool updateTimeText = true;		// Whether or not to update the time text on the time markers as they scrub - can be disabled for performance

	public float timeScale = 1f;															// Unity Time Scale
	public float invertedTimeScale = 1f;													// Inverted Unity Time Scale
	private float minuteToUIRatio = 1f;													// Scale of time row

	public Color32 negativeColour = Color.red;			// Colour for negative tooltip text
	public Color32 positiveColour = Color.blue;			// Colour for positive tooltip text
	protected string negativeColourString;				// Hex string of the negative colour
	protected string positiveColourString;				// Hex string of the positive colour

	protected System.Action<RecordableActor> switchTestimony;	// Callback fired when a label element asks to switch testimony

	private LayoutElement layoutElement;				// reference to the layout element component for the panel UI

	// references to controllers
	InterrogationController ic;
	LevelController lc;
	InputController inCo;
	TimelineController tc;
	ReplayController rc;
	RecordingController recController;
	KnowledgeController kc;
	TutorialController ttc;

	public override void Initialize() {
		actorColumnRect = actorColumn.GetComponent<RectTransform>();
		negativeColourString = "#"+ColorUtility.ToHtmlStringRGB(negativeColour);	// populate hex str from Color32 input in inspector
		positiveColourString = "#"+ColorUtility.ToHtmlStringRGB(positiveColour);	// populate hex str from Color32 input in inspector
		base.Initialize();

		if (inspector) {
			inspector.Initialize(OnRefreshSchedule);
		}
		
		layoutElement = GetComponent<LayoutElement>();

		if (combinedSchedulePopup) {
			combinedSchedulePopup.Init();
		}
		// Space to the left of the panel in 1920-wide reference units: half the unused width of a
		// centred panel plus its anchored shift. For example, a 1600 wide panel at x 40 gives 160
		// + 40 = 200.
		schedulePanelOffset = ((1920f - rect.sizeDelta.x) * 0.5f) + rect.anchoredPosition.x;	// Width of game screen to the left of the schedule panel
	}

	public void ReinitilizeData() {
		lines.Clear();
		DisableTimeMarker();
	}

	public void HookupSwitchTestimonyEvent(System.Action<RecordableActor> switchTestimony) {
		this.switchTestimony = switchTestimony;
	}

	public void AllowTimelineNavigation(bool allow) {
		allowTimelineNavigation = allow;
		if (allowTimelineNavigation) {
			timeRow.SetInteractivity(TimelineState.Replaying);
			curTimeMarker.SetInteractivity(TimelineState.Replaying);
			return;
		}
		curTimeMarker.SetInteractivity(TimelineState.Recording);
		// Disabling navigation also ends any drag in progress, which restores playback if the drag
		// paused it.
		timeRow.SetInteractivity(TimelineState.Inactive);
		OnDragEnd();
	}

	public void AllowSwitchTestimony(bool allow) {
		for (int i = 0; i < labelElements.Count; ++i) {
			labelElements[i].AllowSwitchTestimony(allow);
		}
	}

	public float GetHeightOfScheduleByActorID(string actorID) {
		for (int i = 0; i < actors.Count; ++i) {
			if (actors[i].name == actorID) {
				// Actors and row groups are paired by index here. Returns 0 when no actor matches.
				return rowGroups[i].Rect.position.y;
			}
		}
		return 0f;
	}

	private void Update() {
		if (!init || !isVisible) return;

		if (isDragging) {
			OnActiveTimeMarkerDrag();
		}

		float scheduleOffset = GetScheduleOffsetAccountingForZoom();
		OnCurTimeMarkerUpdate(scheduleOffset);
		OnTargetTimeMarkerUpdate(scheduleOffset);
		OnTimeSpanMarkerUpdate(scheduleOffset);
		OnTimeSpanHighlightUpdate();
		tc.UpdateTargetTime();
	}

	private RectTransform actorColumnRect;

	/// <summary>
	/// Assigns references to game manager and passes them down to other components
	/// </summary>
	/// <param name="gm"></param>
	public override void AssignReferences(GameManager gm, UIManager uiManager) {
		// assign references
		tc = gm.timelineController;
		lc = gm.levelController;
		kc = gm.knowledgeController;
		ic = gm.interrogationController;
		rc = gm.replayController;
		ttc = gm.tutorialController;
		inCo = gm.inputController;
		recController = gm.recordingController;

		base.AssignReferences(gm, uiManager);

		timeRow.Initialize(this);
		curTimeMarker.Initialize(this);
		targetTimeMarker.Initialize(this);
		if (timeSpanStartMarker) timeSpanStartMarker.Initialize(this);
		if (timeSpanEndMarker) timeSpanEndMarker.Initialize(this);

		// load data from LevelController
		OnDataLoaded();

		if (inspector) {
			inspector.AssignReferences(lc, inCo);
		}
	}

	public void ShowCombinedSchedule() {
		ShowSchedule();
		SetScheduleTimeScale(0f);
		combinedSchedulePopup.OnHide();
	}

	public void ShowIndividualSchedule(string actorID) {
		ShowSchedule(actorID);
		SetScheduleTimeScale(0f);
	}

	public void ShowSchedule(string actorID = "") {
		base.Show();
		
		OnDataLoaded();
		ResetPosition();
		rowsToShow = 0;

		int numTestimonies = 0;
		// Labels and schedules are paired by index, so both lists must stay in the same order. The
		// loop stops at the shorter list.
		for (int i = 0; i < labelElements.Count && i < schedules.Count; ++i) {
			// hide victims and testimonies that haven't been seen yet
			var actor = lc.GetAIActor(labelElements[i].ID);
			bool show = actor != null;
			// An exact type match is used, so subclasses of RecordableActor are not filtered here
			// and stay visible whenever the actor exists.
			if (actor != null && actor.GetType() == typeof(RecordableActor)) {
				var recordableActor = actor as RecordableActor;	// only character of this class are relevant for testimony schedules
				if (recordableActor.isVictim || !recordableActor.GetTestimonyData().hasBeenSeen) {
					show = false;
				}
				if (!recordableActor.isVictim && recordableActor.GetTestimonyData().hasBeenSeen) {
					++numTestimonies;
				}
			}
			
			labelElements[i].gameObject.SetActive(show);
			
			labelElements[i].SetPrimarySchedule(schedules[i].isPrimarySchedule);

			rowGroups[i].gameObject.SetActive(show);
			rowGroups[i].FirstRow.SetOverlayActive(schedules[i].isPrimarySchedule, false);

			labelElements[i].OnCollapse();
			rowGroups[i].OnCollapse();

			if (show) rowsToShow++;

		}

		// show empty region around the locked testimonies
		for (int i = 0; i < lockedRowGroups.Length; i++) {
			// Locked placeholders fill the slots after the revealed testimonies. For example, with
			// 2 seen testimonies, placeholders 0 and 1 are hidden and the rest are shown.
			lockedRowGroups[i].enabled = i >= numTestimonies;
		}

		// height for dynamically sized schedule panel, mostly for the editor
		if (supportDynamicHeight) {
			// For example, 3 rows give 3 × 50 + 30 = 180. A single row gives 80, which is raised
			// to the 175 minimum.
			float height = (rowsToShow * SCHEDULE_ROW_HEIGHT) + BOTTOM_MARGIN_HEIGHT;
			height = Mathf.Max(height, PANEL_MIN_HEIGHT);
			layoutElement.minHeight = height;
		}

		showCombinedScheduleButton.gameObject.SetActive(false);
		showTestimonyScheduleButton.gameObject.SetActive(false);
	}

	public void ShowScheduleWithoutReplay() {
		ShowSchedule();
		SetInteraction(TimelineState.Inactive);
	}

	public override void Hide() {
		base.Hide();
	}

	protected bool allowTimelineNavigation = true;

	public bool IsTestimonySwitchAllowed() {
		// This reads only the first label and assumes every label shares the same permission, as
		// AllowSwitchTestimony sets them all together.
		return labelElements[0].IsTestimonySwitchAlloed();
	}

	/// <summary>
	/// Called during the confession gameplay mechanic, after the testimony switch
	/// </summary>
	public void TestmonyEnd() {
		for (int i = 0; i < labelElements.Count; ++i) {
			labelElements[i].ApplyHighlightedColor(false);
			labelElements[i].AllowSwitchTestimony(false);
		}
	}

	public void EnableTimeMarker() {
		if (GameManager.Mode != GameMode.Editing) {
			curTimeParent.SetActive(true);
		}
	}

	public void DisableTimeMarker() {
		if (GameManager.Mode != GameMode.Editing) {
			curTimeParent.SetActive(false);
		}
	}

	public void OnDataLoaded() {
		if (GameManager.Mode == GameMode.Editing) {
			// Rows are shifted 120 units right in the editor. Every marker position and mouse
			// mapping adds this scaled by zoom, so it must be set before the rows and markers are
			// rebuilt below.
			scheduleRowOffset = 120f;
		} else {
			scheduleRowOffset = 0f;
		}

		UpdateScheduleRows();
		UpdateActorList();

		// Marker position setup
		minuteToUIRatio = (60 * lc.timeMarkerInterval) / timeRow.TemplateWidth;
		timeRow.GenerateMarkersInWorldTime(lc.startTime, lc.endTime, lc.timeMarkerInterval, addStartMarker);
		CollapseAll();
		// Zoom is reset to the slider minimum on every load. OnZoomSliderChanged also repositions
		// the markers, but only when a zoom slider is assigned.
		SetScheduleTimeScale(0f);
	}

	public void ResetPosition() {
		actionRowParent.anchoredPosition = new Vector2(0f, actionRowParent.anchoredPosition.y);
	}

	public void ResizeToFitRemainingSpace(float occupiedWidth) {
		rect.sizeDelta = new Vector2(1920f - occupiedWidth, rect.sizeDelta.y);
	}

	// Collapse row groups if we switch level (they may have expanded from the last level)
	private void CollapseAll() {
		for (int i = 0; i < labelElements.Count; ++i) {
			labelElements[i].OnCollapse();
		}
	}

	// called after data loaded to populate the labels / rows
	public void UpdateActorList() {
		List<RecordableActor> actors = new List<RecordableActor>();
		if (GameManager.Mode == GameMode.Editing) {
			actors = lc.GetAIActors();
		} else {
			actors = lc.GetSuspects();
		}

		// Labels are only ever added and never destroyed. Surplus labels are disabled by the last
		// loop and reused on the next load.
		for (int i = labelElements.Count; i < schedules.Count; i++) {
			labelElements.Add(Instantiate(actorElementTemplate, actorElementParent));
		}

		// put the recordables in a different list
		List<RecordableObjectController> objects = lc.GetRecordableObjects();

		int totalActors = actors.Count + objects.Count;
		
		// characters
		for (int i = 0; i < actors.Count; ++i) {
			labelElements[i].InitializeForActor(lc, this, actors[i]);
		}
		
		// objects
		if (GameManager.Mode == GameMode.Editing) {
			// Object labels follow the actor labels, so object i uses label slot actors.Count + i.
			// In gameplay those slots are left uninitialized and are disabled below.
			for (int i = actors.Count; i < totalActors; ++i) {
				labelElements[i].InitializeForObject(lc, this, objects[i - actors.Count]);
			}
		}
		// Make sure the rest are disabled
		for (int i = totalActors; i < labelElements.Count; ++i) {
			labelElements[i].gameObject.SetActive(false);
		}
	}


	// called after data is loaded,  and when recordingController wants to add action groups, or create new timelines
	public void UpdateScheduleRows() {

		actors.Clear();
		objects.Clear();
		schedules.Clear();

		// Characters
		actors.AddRange(lc.GetActorScheduleControllers());

		// Objects
		// keeping these in a different list makes it easy and reliable to add labelElements to the panel from the object rows
		objects.AddRange(lc.GetRecordableObjects());

		// Rows
		if (GameManager.Mode == GameMode.Editing) {
			schedules.AddRange(lc.GetAllScheduleControllers());
		} else {
			schedules.AddRange(lc.GetSuspectScheduleControllers());
		}
		
		// Row groups are pooled like the labels: grown to the schedule count, then every used one
		// is reinitialized and the extras are deactivated.
		for (int i = rowGroups.Count; i < schedules.Count; ++i) {
			rowGroups.Add(Instantiate(actionRowGroupTemplate, actionRowParent));
		}
		
		for (int i = 0; i < schedules.Count; ++i) {
			rowGroups[i].Initialize(schedules[i], schedules, this, OnRefreshInspector, lc.timelineWidth, scheduleRowOffset);
		}
		for (int i = schedules.Count; i < rowGroups.Count; ++i) {
			rowGroups[i].gameObject.SetActive(false);
		}
		
		// Cursor line won't appear obscured by row groups if we do this
		if (mainColumnBottomBuffer) mainColumnBottomBuffer.SetAsLastSibling();
	}

	/// <summary>
	/// Called when any of the row groups need to refresh all the texts on action groups
	/// </summary>
	public void OnLanguageChange() {
		for (int i = 0; i < rowGroups.Count && i < schedules.Count; ++i) {
			rowGroups[i].OnLanguageChange(schedules[i]);
		}
		if (currentTooltipData != null) {
			string titleText;
			var text = GetTooltipText(currentTooltipData, out titleText);
			uiManager.ForceScheduleTooltipText(titleText, text);
		}
		for (int i = 0; i < labelElements.Count; ++i) {
			labelElements[i].OnLanguageChange();
		}
	}

	/// <summary>
	/// Puts all action groups with a matching id into an interactable state
	/// </summary>
	/// <param name="id"></param>
	public UI_ScheduleActionGroup SetActionGroupsInteractable(string id) {
		UI_ScheduleActionGroup firstMatch = null;
		UI_ScheduleActionGroup current = null;
		for (int i = 0; i < rowGroups.Count; ++i) {
			current = rowGroups[i].FirstRow.SetActionGroupInteractable(id);
			// Every row group is updated, but only the first non-null match is returned.
			if (firstMatch == null) firstMatch = current;
		}
		return firstMatch;
	}

	/// <summary>
	/// Routes call from the action groups to the InterrogationController
	/// </summary>
	/// <param name="actorID"></param>
	/// <param name="groupIndex"></param>
	public void OnScheduleActionGroupSelected(string actorID, int scheduleIndex, int groupIndex, Vector3 pos) {

		ScheduleController scheduleController = schedules.Find(s => s.name == actorID);
		if (scheduleController == null) {
			Debug.LogError("Failed to select action group: couldn't find actor with id " + actorID);
		} else if (scheduleController.scheduleDataList == null) {
			Debug.LogError("Failed to select action group: couldn't get schedule list!");
		}

		var actor = lc.GetActor(actorID);

		// collect the schedule data
		ScheduleData data = scheduleController.scheduleDataList[scheduleIndex];

		// if we can't find a schedule in the given schedule index, make an empty one for the actor
		if (data == null) {
			data = scheduleController.scheduleDataList[scheduleIndex] = new ScheduleData(scheduleIndex);
		}

		// if we are in gameplay mode (not editing) and the schedule index is 0, we are on the combined timeline
		// which shows the main timeline. Otherwise, we're on a testimony and want to show the schedule for that testimony.

		if (GameManager.Mode != GameMode.Editing && scheduleIndex == 0) data = scheduleController.MainTimeline;

		if (data != null) {
			if (data.items.Count > groupIndex) {
				// if in editing, show the action group's itinerary in the inspector
				if (GameManager.Mode == GameMode.Editing) {
					inspector.ShowScheduleAction(actorID, data.items[groupIndex], 0);
				} else {
					ic.OnScheduleActionGroupSelected(actorID, data.scheduleID, data.items[groupIndex].id, data.items[groupIndex].locID, pos);
					if (ic.Mode == InterrogationMode.Testimony && rc.ReplayActive) {
						// During a testimony replay, selecting a group also jumps time to the
						// clicked x position.
						SkipTimeToUIX();
					}
				}
			} else {
				Debug.LogError("UI_SchedulePanel: Action Group Index out of range! Index " + groupIndex);
			}
		} else {
			Debug.LogError("Couldn't find actor with id " + actorID);
		}

		UpdateActionSelectionState(actorID, scheduleIndex, groupIndex, 0); // select the first action
	}

	public void OnScheduleActionSelected(string actorID, int scheduleIndex, int groupIndex, int actionIndex) {

		ScheduleData data = (schedules.Find(s => s.name == actorID)).scheduleDataList[scheduleIndex];

		if (data != null) {
			if (data.items.Count > groupIndex) {
				inspector.ShowScheduleAction(actorID, data.items[groupIndex], actionIndex);
			} else {
				Debug.LogError("UI_SchedulePanel: Action Group Index out of range! Index " + groupIndex);
			}
		} else {
			Debug.LogError("Couldn't find actor with id " + actorID);
		}

		UpdateActionSelectionState(actorID, scheduleIndex, groupIndex, actionIndex);
	}

	public void UpdateActionSelectionState(string actorID, int scheduleIndex, int groupIndex, int actionIndex) {
		for (int i = 0; i < rowGroups.Count; ++i) {
			rowGroups[i].UpdateSelectionState(actorID, scheduleIndex, groupIndex, actionIndex);
		}
	}
	// For updating state from action panels
	public void UpdateActionSelectionState(string actorID, int scheduleIndex, string groupID, int actionIndex) {
		for (int i = 0; i < rowGroups.Count; ++i) {
			rowGroups[i].UpdateSelectionState(actorID, scheduleIndex, groupID, actionIndex);
		}
	}

	// For updating their state when the player seens an action group (removes the 'new' sticker)
	public void UpdateActionGroupNotificationState(string actorID, string actionGroupID, bool seenByPlayer) {
		for (int i = 0; i < rowGroups.Count; ++i) {
			rowGroups[i].UpdateNotificationState(actorID, actionGroupID, seenByPlayer);
		}
	}

	// Called from replay button presses
	public void SetInteraction(TimelineState state, InterrogationMode interrogationMode = InterrogationMode.Inactive) {

		timeRow.SetInteractivity(state);
		curTimeMarker.SetInteractivity(state);

		switch (state) {
			case TimelineState.Replaying:
				SetRowOverlayForTestimony();
				if (GameManager.Mode == GameMode.Gameplay) {
					actionRowParent.anchoredPosition = new Vector2(0f, actionRowParent.anchoredPosition.y);
				}
				break;
			case TimelineState.Interrogation:
				switch (interrogationMode) {
					case InterrogationMode.Contradiction:
						SetRowOverlayForContradiction();
						break;
					case InterrogationMode.Accusation:
						SetRowOverlayForAccusation();
						break;
				}
				break;
		}

	}

	// This can't be a callback from the addlistener code for some reason
	public void OnZoomSliderChanged(float value) {

		if (zoomSlider == null) return;

		// The slider value in 0..1 is mapped linearly onto the level's zoom range. For example,
		// min 1, max 5 and value 0.25 give a scale of 2, and an inverted scale of 0.5.
		timeScale = Mathf.Lerp(lc.minZoom, lc.maxZoom, value);
		invertedTimeScale = (1f / timeScale);

		Vector3 newScale = new Vector3(timeScale, 1, 1);
		
		timeRow.OnZoomScaleChanged(timeScale);

		// Only the x axis is scaled, so row heights stay fixed while time stretches.
		actionRowParent.localScale = newScale;

		for (int i = 0; i < rowGroups.Count; ++i) {
			rowGroups[i].OnZoomScaleChanged(timeScale);
		}
		for (int i = 0; i < lines.Count; ++i) {
			lines[i].RedrawLine();
		}

		float scheduleOffset = GetScheduleOffsetAccountingForZoom();
		OnCurTimeMarkerUpdate(scheduleOffset);
		OnTargetTimeMarkerUpdate(scheduleOffset);
		OnTimeSpanMarkerUpdate(scheduleOffset);
		OnTimeSpanHighlightUpdate();
	}

	// Called in updated - used the track where you are pointing with the time marker as the user clicks and drags
	private void OnActiveTimeMarkerDrag() {

		// ReferenceEquals bypasses Unity's overloaded null check, so a destroyed marker that is
		// still referenced passes this test.
		if (ReferenceEquals(activeTimeMarker, null) || !activeTimeMarker.GetInteractivity()) return;
		float x = GetUIXFromMousePos();

		// If time has passed since the last drag, then we got some actual values to set the speed with
		if (!ReferenceEquals(lc.AudioController, null))  lc.AudioController.SetSpeedParam(Mathf.Clamp((x - lastUIX) / MARKER_MAX_SPEED, -1f, 1f));

		// if this value is the same, there's no point in doing calcs or removing past action groups
		if (x == lastUIX) return;

		if (GameManager.Mode == GameMode.Gameplay) {
			// In gameplay the drag is capped at 1220 UI units regardless of zoom. The editor has
			// no upper cap here.
			x = Mathf.Clamp(x, 0f, TIME_MARKER_GAMEPLAY_MAX_X);
		}

		if (activeTimeMarker == curTimeMarker) {
			SkipTimeToUIX(x);
		} else {
			SetTimeSpanTimeToMouseX(x);
		}

		lastUIX = x;
	}

	private bool isDragging = false;

	private const float TIME_MARKER_GAMEPLAY_MAX_X = 1220;

	// Called from the time markers and act as storage of the last x value, as well as starting the audio playback for scrubbing
	public void OnDragStart(TimeMarker type) {

		if (GameManager.Mode == GameMode.Editing) {
			if (recController.GetMode() == TimelineState.Recording) return;
		} else {
			if (!rc.ReplayActive) return;
		}
		switch (type) {
			case TimeMarker.Current:
				activeTimeMarker = curTimeMarker;
				break;
			case TimeMarker.SpanStart:
				activeTimeMarker = timeSpanStartMarker;
				break;
			case TimeMarker.SpanEnd:
				activeTimeMarker = timeSpanEndMarker;
				break;
		}

		if (activeTimeMarker != null) {
			if (!activeTimeMarker.GetInteractivity()) {
				activeTimeMarker = null;
			}
		}

		if (activeTimeMarker == null) return;
		ttc.Activate(TutorialModule.TestimonyTimeMarker, "");
		isDragging = true;

		// Pausing is remembered as temporary so that OnDragEnd resumes playback only if this drag
		// caused the pause, and only if replay is possible then.
		if (!tc.IsPaused) {
			tc.IsTempPaused = true;
			tc.IsPaused = true;
		}

		if (lc && lc.AudioController) lc.AudioController.PlayScrubStartTimeline();
	}

	// Called from time markers
	public void OnDragEnd() {
		// Repeated end calls, for example from AllowTimelineNavigation(false), do nothing when no
		// drag is in progress, so the scrub-end sound and the unpause run once per drag.
		if (!isDragging) return;
		if (isDragging && lc && lc.AudioController) {
			lc.AudioController.PlayScrubEndTimeline();
		}

		isDragging = false;

		if (tc) {
			if (tc.IsTempPaused && tc.CanReplay) {
				tc.IsPaused = false;
			}
			tc.IsTempPaused = false;
		}
		
		if(ic && ic.dialogueActor != null
			&& !ttc.HasCompleted(TutorialModule.Gideon_TestimonyDragComplete) 
			&& ic.dialogueActor.GetID()=="Gideon") {

			var curActionGroup = ic.dialogueActor.scheduleController.GetCurActionGroup();
			if (curActionGroup.id == "Miriam's Arrival" 
				||curActionGroup.id=="Start") {
				ttc.Activate(TutorialModule.Gideon_TestimonyDragComplete, "");
			}
		}
	}	
	
	public void SetActiveMarkerPos(float x) {
		activeTimeMarker.SetPosition(x);
	}

	// Horizontal offset of the schedule rows, scaled by the current zoom
	private float GetScheduleOffsetAccountingForZoom() {
		return scheduleRowOffset * timeScale;
	}

	public float GetUIXFromMousePos() {
		float x = Input.mousePosition.x;
		// Screen pixels are converted to the 1920-wide reference space before the actor column
		// width and panel offset are subtracted, so the panel offset from Initialize must be in
		// the same reference units.
		x *= Chronosight.Util.GetScreenRatio();
		x -= actorColumnRect.sizeDelta.x;
		x -= schedulePanelOffset;

		// The result is never left of the zoomed row offset, so a click on the actor column maps
		// to time zero instead of a negative time.
		return Mathf.Max(scheduleRowOffset * timeScale, x);
	}

	public void SkipTimeToUIX() {
		SkipTimeToUIX(GetUIXFromMousePos());
	}
	
	private void SkipTimeToUIX(float x) {

		if (GameManager.Mode == GameMode.Editing) {
			if (recController.GetMode() == TimelineState.Recording) return;
		} else {
			if (!rc.ReplayActive) return;
		}
		if (!allowTimelineNavigation) return;

		// Check for division by 0
		float timePercent = 0f;		// time percent used to skip to a new normalized time in the level
		if (tc.GetTotalTime() > 0) {
			x -= GetScheduleOffsetAccountingForZoom();
			// Maps the cursor back to engine time by undoing the zoom and pan: the UI x is divided
			// by the zoom scale after removing the pan, the inverse of the marker placement in
			// OnCurTimeMarkerUpdate.
			var engineTime = Chronosight.Util.UISpaceToEngineTime(x * invertedTimeScale - scheduleViewOffset * invertedTimeScale);
			// Normalised against total time so SetNormalizedTime receives a fraction. The guard
			// above keeps a zero-length timeline at 0 instead of dividing by zero.
			timePercent = engineTime / tc.GetTotalTime();
		}

		// lastUIX still holds the previous drag x here because OnActiveTimeMarkerDrag updates it
		// only after this call, so the distance passed is how far the cursor moved this frame.
		tc.SetNormalizedTime(timePercent, Mathf.Abs(lastUIX - x), isDragging);
		
	}

	// Fired by label elements when clicked - passes on the call to the tc which will ultimately
	// pass it along to the ic
	public void SwitchTestimony(RecordableActor actor) {
		switchTestimony(actor);
	}

	// Only used to drag the timespan markers (not the standard curTimeMarker).
	// The start marker is clamped between zero and the end time, the end marker can't go before the start time.
	private void SetTimeSpanTimeToMouseX(float x) {
		x -= GetScheduleOffsetAccountingForZoom();
		float offset = scheduleViewOffset * invertedTimeScale;
		float engineTime = Chronosight.Util.UISpaceToEngineTime(x * invertedTimeScale - offset);
		if (activeTimeMarker == timeSpanStartMarker) {
			// The start marker is held between zero and the end time. The end marker below only
			// has a lower bound, so the end can never be before the start.
			timeSpanStartTime = engineTime = Mathf.Clamp(engineTime, 0f, timeSpanEndTime);
		} else if (activeTimeMarker == timeSpanEndMarker) {
			timeSpanEndTime = engineTime = Mathf.Max(engineTime, timeSpanStartTime);
		}
		
		// Recomputes the marker x from the clamped engine time, so a span marker dragged past its
		// partner stops at the partner's position instead of following the cursor.
		x = Chronosight.Util.EngineTimeToUISpace(engineTime) * timeScale + scheduleViewOffset + scheduleRowOffset * timeScale;
		
		SetActiveMarkerPos(x);
		OnTimeSpanHighlightUpdate();
		tc.SetTimeSpan(timeSpanStartTime, timeSpanEndTime);
	}

	private float lastUIX;

	private void OnCurTimeMarkerUpdate(float scheduleOffset) {
		// UI x = engine time in UI space × zoom + pan offset + row offset × zoom. For example,
		// with 200 UI units of time, zoom 2, pan -50 and the editor row offset of 120, x = 400 -
		// 50 + 240 = 590.
		float x = Chronosight.Util.EngineTimeToUISpace(tc.GetCurTime()) * timeScale + scheduleViewOffset + scheduleRowOffset * timeScale;
		curTimeMarker.SetPosition(x);
		if (updateTimeText) curTimeMarker.SetTimeText(Chronosight.Util.EngineTimeToTimeStamp(lc.startTime, tc.GetCurTime(), minuteToUIRatio));
	}

	private void OnTargetTimeMarkerUpdate(float scheduleOffset) {
		float x = Chronosight.Util.EngineTimeToUISpace(tc.GetTargetTime()) * timeScale + scheduleViewOffset + scheduleRowOffset * timeScale;
		targetTimeMarker.SetPosition(x);
		if (updateTimeText) targetTimeMarker.SetTimeText(Chronosight.Util.EngineTimeToTimeStamp(lc.startTime, tc.GetTargetTime(), minuteToUIRatio));
	}

	private void OnTimeSpanMarkerUpdate(float scheduleOffset) {
		float offset = scheduleViewOffset + scheduleRowOffset * timeScale;
		if (timeSpanStartMarker && timeSpanStartMarker.isActiveAndEnabled) timeSpanStartMarker.SetPosition(Chronosight.Util.EngineTimeToUISpace(timeSpanStartTime) * timeScale + offset);
		if (timeSpanEndMarker && timeSpanEndMarker.isActiveAndEnabled) timeSpanEndMarker.SetPosition(Chronosight.Util.EngineTimeToUISpace(timeSpanEndTime) * timeScale + offset);
	}

	private void OnTimeSpanHighlightUpdate() {
		if (timeSpanHighlight && timeSpanHighlight.isActiveAndEnabled) {
			timeSpanHighlight.rectTransform.anchoredPosition = new Vector2(timeSpanStartMarker.rect.anchoredPosition.x,
			                                                              timeSpanHighlight.rectTransform.anchoredPosition.y);
			var w = timeSpanEndMarker.rect.anchoredPosition.x - timeSpanStartMarker.rect.anchoredPosition.x;
			timeSpanHighlight.rectTransform.sizeDelta = new Vector2(w,
			                                                              timeSpanHighlight.rectTransform.sizeDelta.y);
		}
	}
	
	// only has effect if the start and end markers are active
	public void SetTimeSpanActive(bool active) {
		timeSpanHighlight.gameObject.SetActive(active);
		timeSpanStartMarker.gameObject.SetActive(active);
		timeSpanEndMarker.gameObject.SetActive(active);

		if (active) {
			float scheduleOffset = GetScheduleOffsetAccountingForZoom();
			OnTimeSpanMarkerUpdate(scheduleOffset);
			OnTimeSpanHighlightUpdate();
		}
	}

	#region GameController Calls

	// Reaction to changes made to timeline with actions that require a data update
	public void OnRefreshAll(string actorID) {
		OnRefreshInspector();
		UpdateScheduleRows();
		UpdateActorList();
	}

	public void OnRefreshInspector() {
		if (!init) return;
		inspector.RefreshInspector();
	}

	public void OnRefreshSchedule() {
		// Labels and row groups are paired by index, and the label count can exceed the schedule
		// count, so the loop stops at the shorter list.
		for (int i = 0; i < labelElements.Count && i < schedules.Count; ++i) {
			labelElements[i].RefreshActiveState();
			rowGroups[i].Initialize(schedules[i], schedules, this, OnRefreshInspector, lc.timelineWidth, scheduleRowOffset);
		}
	}

	public void OnRefreshSchedule(string actorID) {
		for (int i = 0; i < labelElements.Count; ++i) {
			if (labelElements[i].ID == actorID) {
				labelElements[i].RefreshActiveState();
				rowGroups[i].Initialize(schedules[i], schedules, this, OnRefreshInspector, lc.timelineWidth, scheduleRowOffset);
				return;
			}
		}
	}

	#endregion GameController Calls

	#region Scrolling

	// Syncs the scroll rects and the scroll bars between both sides of the schedule panel
	public void OnActorColumnScrolled(Vector2 v) {
		if (mainColumn == null) return;
		Vector2 contentPos = mainColumn.content.anchoredPosition;
		contentPos.y = actorColumn.content.anchoredPosition.y;
		mainColumn.content.anchoredPosition = contentPos;
	}

	public void OnMainColumnScrolled(Vector2 v) {

		if (actorColumn == null) return;

		// In gameplay the main column does not drive the actor column or the pan offset. Only
		// actor column scrolling syncs vertically.
		if (GameManager.Mode == GameMode.Gameplay) {
			return;
		}

		Vector2 contentPos = actorColumn.content.anchoredPosition;
		contentPos.y = mainColumn.content.anchoredPosition.y;
		actorColumn.content.anchoredPosition = contentPos;

		// The horizontal pan is read from the row parent after the scroll, so the markers, which
		// are positioned from scheduleViewOffset, follow the rows on the next frame.
		scheduleViewOffset = actionRowParent.anchoredPosition.x;

		if (lineParent != null) {
			lineParent.anchoredPosition = new Vector2(actionRowParent.anchoredPosition.x, lineParent.anchoredPosition.y);
		}

		timeRow.OnScheduleScrolled();
	}

	public void OnSchedulePanned(Vector2 v) {
		scheduleViewOffset = actionRowParent.anchoredPosition.x;
	}

	public void OnScheduleScrolled(Vector2 v) {
		if (zoomSlider && GameManager.Mode == GameMode.Editing) {
			// Mouse wheel zoom adds 5 × delta per second of frame time. The slider clamps the
			// value to its own range before it is applied.
			SetScheduleTimeScale(zoomSlider.value + v.y * Time.deltaTime * 5);
		}
	}

	public void SetScheduleTimeScale(float z) {
		if (zoomSlider) {
			zoomSlider.value = z;
			OnZoomSliderChanged(zoomSlider.value);
		}
	}

	#endregion Scrolling

	#region Label Element Management

	// Called when the Label's selection state has been altered
	public void OnScheduleActorExpand(string actorID) {
		for (int i = 0; i < schedules.Count; i ++) {
			if (schedules[i] == null) continue;
			// Rows are found by schedule name, which matches actor ids. Null entries are skipped
			// so that destroyed controllers do not throw.
			if (schedules[i].name == actorID) {
				rowGroups[i].OnExpand();
				return;
			}
		}
	}

	public void OnScheduleActorCollapse(string actorID) {
		for (int i = 0; i < schedules.Count; i ++) {
			if (schedules[i] == null) continue;
			if (schedules[i].name == actorID) {
				rowGroups[i].OnCollapse();
				return;
			}
		}
	}

	#endregion Label Element Management

	#region IGridSystem

	public float GetGridUnit() {
		return 1f;
	}

	/// <summary>
	/// the snapped grid position (acconting for container offset)
	/// </summary>
	/// <param name="pos"></param>
	public bool PosOccupied(Vector2 pos) {
		return false;
	}
	#endregion IGridSystem

	#region Tooltip
	string currentTooltipActorID;
	string currentTooltipScheduleID;
	ScheduleActionGroupData currentTooltipData;

	public override void OnTooltipTriggered(string id, Vector2 pos, Vector2 pivot) {
		// The tooltip id has the form actor_schedule_group, split on underscores, so none of the
		// three parts may contain an underscore of its own.
		var idParts = id.Split('_');
		ScheduleController actorSchedule = null;
		ScheduleData data = null;
		ScheduleActionGroupData matchingGroup = null;
		for (int i = 0; i < actors.Count; ++i) {
			if (actors[i].name == idParts[0]) {
				actorSchedule = actors[i];
			}
		}

		for (int i = 0; i < actorSchedule.scheduleDataList.Count; ++i) {
			if (idParts[1] == actorSchedule.scheduleDataList[i].scheduleID) {
				// The first schedule entry resolves to the actor's active timeline data rather
				// than the stored entry, matching the combined timeline at index 0.
				if (i == 0) {
					data = actorSchedule.activeTimelineData;
					break;
				}
				data = actorSchedule.scheduleDataList[i];
				break;
			}
		}

		if (data != null) {
			currentTooltipScheduleID = data.scheduleID;
			for (int i = 0; i < data.items.Count; ++i) {
				if (data.items[i].id == idParts[2]) {
					matchingGroup = data.items[i];
					break;
				}
			}
		}

		currentTooltipData = matchingGroup;

		if (matchingGroup != null) {
			// The tooltip names the actor by the id of its first knowledge entry, which is also
			// the key used for the localized display name.
			currentTooltipActorID = actorSchedule.GetComponent<NonPlayerActor>().GetKnowledgeData()[0].id;
			// to get the actor name: the schedule data now has an id which is the actor's KD id
			string titleText;
			string text = GetTooltipText(matchingGroup, out titleText);
			uiManager.ShowScheduleTooltip(titleText, text, pos, pivot);
			TriggerTutorial(matchingGroup, currentTooltipActorID);
		}
		
	}

	public override void OnTooltipHidden() {
		base.OnTooltipHidden();
		for (int i = 0; i < lines.Count; ++i) {
			lines[i].HideLine();
		}
	}

	// Replaces dynamic variables in the tooltip with relevant info
	[SerializeField] string textPhysicality = "Physicality";
	[SerializeField] string textPsychology = "Psychology";
	[SerializeField] string textConflict = "Despite <color={negative}><b>conflict</b></color> with other testimonies or evidence, the suspect insists that the following is true.";
	[SerializeField] string textCorroborated = "<color={positive}><b>Corroborated</b></color>: ";
    [SerializeField] string textUnverified = "This statement is <color={negative}><b>unverified</b></color>.";
	[SerializeField] string textSpecific = "This statement is <color={positive}><b>specific</b></color>";
	[SerializeField] string textVague = "This statement is <color={negative}><b>vague</b></color>";
	[SerializeField] string textVerifiedAlibi = "This statement is <color={positive}><b>verified</b></color>";
	[SerializeField] string textUnverifiedAlibi = "This statement is <color={negative}><b>unverified</b></color>.";
	string GetTooltipText(ScheduleActionGroupData data, out string titleText) {
		var tooltipText = "";
		// actor's chosen display name
		var translation = I2.Loc.LocalizationManager.GetTranslation(GameManager.CurrentLevelName + 
				"/KNOWLEDGE_NAME_" + currentTooltipActorID, true,0,true, false, null, null);

		// localized name of action/alibi
		var loc = I2.Loc.LocalizationManager.GetTermTranslation(data.locID, true, 0, true, false, null, null);

		titleText = "<color=#E4AF09><b>"+(string.IsNullOrEmpty(translation) ? currentTooltipActorID : translation) + "</b></color> - " + (string.IsNullOrEmpty(loc) ? data.id : loc)+": ";
		if (data.IsVerified) {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextVerifiedAlibi", true, 0, true, false, null, null);
			titleText += string.IsNullOrEmpty(translation) ? textVerifiedAlibi : translation;
		} else {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextUnverifiedAlibi", true, 0, true, false, null, null);
            titleText += string.IsNullOrEmpty(translation) ? textUnverifiedAlibi : translation;
		}

		if (data.corroborated) {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextCorroborated", true, 0, true, false, null, null);
			// This assignment replaces the text instead of appending to it, so corroboration
			// always starts the body. Nothing has been added to the body before this point.
			tooltipText = string.IsNullOrEmpty(translation) ? textCorroborated : translation; 
		} else {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextUnverified", true, 0, true, false, null, null);
			tooltipText += string.IsNullOrEmpty(translation) ? textUnverified : translation;
		}

		if (data.corroborated) {
			ttc.Activate(TutorialModule.VerifiedAlibi,"");
		}

		if (data.truthOfSpecificity) {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextSpecific", true, 0, true, false, null, null);
			tooltipText += "\n"+(string.IsNullOrEmpty(translation) ? textSpecific : translation);
		} else {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextVague", true, 0, true, false, null, null);
			tooltipText += "\n"+(string.IsNullOrEmpty(translation) ? textVague : translation);
		}

		if (kc.IsKnowledgeDiscovered(data.truthOfMotiviationEvidenceID)) {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextPsychology", true, 0, true, false, null, null);
			tooltipText += "\n" + (string.IsNullOrEmpty(translation) ? textPsychology : translation);

			translation = I2.Loc.LocalizationManager.GetTranslation(GameManager.CurrentLevelName + 
				"/KNOWLEDGE_NAME_" + data.truthOfMotiviationEvidenceID, true, 0, true, false, null, null);
			tooltipText += " <color={positive}>" + (string.IsNullOrEmpty(translation) ? kc.GetKnowledge(data.truthOfMotiviationEvidenceID).name : translation)+ "</color>";
		}

		if (kc.IsKnowledgeDiscovered(data.truthOfPhysicialityEvidenceID)) {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextPhysicality", true, 0, true, false, null, null);
			tooltipText += "\n" + (string.IsNullOrEmpty(translation) ? textPhysicality : translation);

			translation = I2.Loc.LocalizationManager.GetTranslation(GameManager.CurrentLevelName +
				"/KNOWLEDGE_NAME_" + data.truthOfPhysicialityEvidenceID, true, 0, true, false, null, null);
			tooltipText += " <color={positive}>" + (string.IsNullOrEmpty(translation) ? kc.GetKnowledge(data.truthOfPhysicialityEvidenceID).name : translation) + "</color>";
		}

		if (data.conflicting) {
			translation = I2.Loc.LocalizationManager.GetTranslation("UI/SchedulePanel/TextConflict", true, 0, true, false, null, null);
			// A conflicting statement replaces everything gathered above, so the body keeps only
			// the conflict notice and the quote added below.
			tooltipText = "\n" + (string.IsNullOrEmpty(translation) ? textConflict : translation) + "\n";
		}
		
		loc = I2.Loc.LocalizationManager.GetTermTranslation(data.locDescID, true, 0, true, false, null, null);
		
		// localized quotation marks around testimony text
		string openingQuote = "\"";
		string closingQuote = "\"";
		switch (I2.Loc.LocalizationManager.CurrentLanguage) {
			case "French":
			case "Russian":
				// French and Russian wrap the text in guillemets with no-break spaces inside.
				// Languages not listed get plain double quotes.
				openingQuote = "«\u00A0";
				closingQuote = "\u00A0»";
				break;
			case "German":
				openingQuote = "„";
				closingQuote = "“";
				break;
			case "Japanese":
				openingQuote = "「";
				closingQuote = "」";
				break;
		}
		
		tooltipText += "\n"+ openingQuote +(string.IsNullOrEmpty(loc) ? data.text : loc)+ closingQuote;

		// Colour placeholders are substituted last, so text coming from translations can also use
		// {positive} and {negative}.
		tooltipText = ApplyPositiveAndNegativeFontColour(tooltipText);
		titleText = ApplyPositiveAndNegativeFontColour(titleText);
		
		return tooltipText;
	}

	// Colours the texts based on the editor values for the positive and negative text strings called by GetTooltipText,
	// applies formatting as green (positive) and red (negative) for the Gameplay Tooltips
	private string ApplyPositiveAndNegativeFontColour(string displayText) {
		if (!string.IsNullOrEmpty(displayText)) {
			displayText = displayText.Replace("{positive}", positiveColourString);
			displayText = displayText.Replace("{negative}", negativeColourString);
		}
		return displayText;
	}

	void TriggerTutorial(ScheduleActionGroupData data, string currentTooltipActorID) {
		// When the controller reference is missing, the check below still reads dialogueActor.
		if (ic && ic.dialogueActor == null) {
			return;
		}

		// Gideon
		if (ic.dialogueActor.GetID() =="Gideon" && currentTooltipActorID == "Gideon") {

			// Physicality hover
			if (ttc.HasCompleted(TutorialModule.Physicality_Hover) 
				&& !ttc.HasCompleted(TutorialModule.Physicality_HoverComplete)) {

				if (data.id == "Maintain Control") {
					ttc.Activate(TutorialModule.Physicality_HoverComplete, "");
				}

			} else if (ttc.HasCompleted(TutorialModule.Motivation_Hover) 
					   && !ttc.HasCompleted(TutorialModule.Motivation_HoverComplete)
					   && (data.id == "Maintain Control" || data.id == "Adjust Coronet" || data.id == "Order Reuben")) {

				ttc.Activate(TutorialModule.Motivation_HoverComplete, "");
			}

			// Reuben
		} else if (ic.dialogueActor.GetID() =="Reuben" && currentTooltipActorID == "Reuben") {

			// Motivation hover
			if (ttc.HasCompleted(TutorialModule.Motivation_Hover) 
				&& !ttc.HasCompleted(TutorialModule.Motivation_HoverComplete)) {

				if (data.id == "Discuss Ceremony" || data.id == "Miriam's Arrival") {
					Debug.Log("Triggering hover complete");
					ttc.Activate(TutorialModule.Motivation_HoverComplete, "");
				}

			} else if (ttc.HasCompleted(TutorialModule.Specificity_Hover) 
					   && data.id == "Open Chamber") {

				ttc.Activate(TutorialModule.Specificity_HoverComplete, "");
			}
		}
	}

	#endregion

	#region Copy / Paste

	public void ShowContextMenu(UI_ScheduleActionGroup target) {
		if (contextMenu) {
			contextMenu.Show(target);
		}
	}

	[HideInInspector] public ScheduleController originalScheduleController;
	[HideInInspector] public ScheduleData originalSchedule;
	[HideInInspector] public ScheduleActionGroupData originalGroup;
	public void CopyGroup(string actorID, string scheduleID, ScheduleActionGroupData groupData) {// Calls schedule panel again to look up the schedule controller for this actor
		originalScheduleController = schedules.Find(s => s.name == actorID);
		originalSchedule = originalScheduleController.scheduleDataList.Find(s => s.scheduleID == scheduleID);
		originalGroup = groupData;
	}
	
	public void PasteGroup(string actorID, string scheduleID, int index, SchedulePasteMode mode) {
		
		ScheduleController scheduleController = schedules.Find(s => s.name == actorID);
		ScheduleData data = scheduleController.scheduleDataList.Find(s => s.scheduleID == scheduleID);

		if (data == null) {
			Debug.LogError(scheduleID+": Paste failed! Schedule with given id not found in ScheduleDataList");
			return;
		}
		
		if (index >= data.items.Count) {
			Debug.LogError(data.scheduleID + ": Paste failed! Index Out of Range ("+index+")");
			return;
		}

		// else, get copy of the action group and paste it
		
		ScheduleActionGroupData oldGD = data.items[index];
		ScheduleActionGroupData newGD = new ScheduleActionGroupData(originalGroup);
		var oldEndTime = oldGD.endTime;
		switch (mode) {
			case SchedulePasteMode.TimeOnly:
				// TimeOnly moves the existing group to the copied start and end times and keeps
				// its content. The item in the list is not replaced.
				oldGD.OffsetTimeByStartTimeDifference(newGD.startTime);
				oldGD.SetEndTime(newGD.endTime);
				break;
			case SchedulePasteMode.ContentOnly:
				// ContentOnly puts the copied content into the old group's time slot. Its end time
				// is set to the old end, so the later check cannot change it.
				newGD.OffsetTimeByStartTimeDifference(oldGD.startTime, false);
				newGD.SetEndTime(oldGD.endTime);
				if (oldGD.endTime > newGD.endTime) {
					newGD.SetEndTime(oldGD.endTime);
				}
				data.items[index] = newGD;
				break;
			case SchedulePasteMode.SameLength:
				newGD.OffsetTimeByStartTimeDifference(oldGD.startTime);
				data.items[index] = newGD;
				break;
			case SchedulePasteMode.ExactTimeAndSnapshot:
			case SchedulePasteMode.ExactTime:
				data.items[index] = newGD;
				break;
		}

		// If the end time changed, later groups are pushed forward so none starts before the
		// previous one ends. A group is moved only when it overlaps. Gaps are kept, and shrinking
		// never pulls groups back.
		if (data.items[index].endTime != oldEndTime) {
			float prevEndTime = 0f;
			for (int i = index +1; i < data.items.Count; ++i) {
				prevEndTime = data.items[i - 1].endTime;
				if (data.items[i].startTime < prevEndTime) {
					data.items[i].OffsetTimeByStartTimeDifference(prevEndTime);
				}
			}
		}

		// New datum could be for a completely different schedule (not just a copy)
		// If pasting a schedule group with a snapshot (only testimonies and gideon Schedules have snapshots),
		// find the snapshot index on the timeline in which we both exist and replace the one in each schedule with the 
		// new one
		if (mode == SchedulePasteMode.ExactTimeAndSnapshot) {
			var originalTimeline = originalScheduleController.GetComponent<Timeline>();
			var newTimeline = scheduleController.GetComponent<Timeline>();
			if (originalTimeline && newTimeline) {
				Debug.Log("Copying from schedule id "+originalSchedule.scheduleID+" to "+data.scheduleID);
				Debug.Log("Copying from snapshot index " + originalSchedule.SnapshotIndex + " to " + data.SnapshotIndex);
				// The copied group's time range is passed in, so only snapshots within that range
				// are taken from the source timeline into the target's snapshot list.
				var newData = newTimeline.CopySnapshots(originalTimeline.snapshotDataList[originalSchedule.SnapshotIndex], 
				                                        newTimeline.snapshotDataList[data.SnapshotIndex],
				                                        newGD.startTime, newGD.endTime);

				newTimeline.snapshotDataList[data.SnapshotIndex] = newData;
				newTimeline.SetSnapshotDataActive(data.SnapshotIndex);

				Debug.Log("Pasted updated snapshots!");
			}
		}

		OnRefreshSchedule();
	}

	#endregion

	#region Overlays

	public void SetRowOverlayForTestimony() {
		for (int i = 0; i < rowGroups.Count && i < schedules.Count; ++i) {
			rowGroups[i].FirstRow.SetOverlayActive(false, false);
		}
	}

	public void SetRowOverlayForContradiction() {
		for (int i = 0; i < rowGroups.Count && i < schedules.Count; ++i) {
			rowGroups[i].FirstRow.SetOverlayActive(schedules[i].isPrimarySchedule, schedules[i].isPrimarySchedule);
		}
	}

	public void SetRowOverlayForAccusation() {
		for (int i = 0; i < rowGroups.Count && i < schedules.Count; ++i) {
			rowGroups[i].FirstRow.SetOverlayActive(!schedules[i].isPrimarySchedule, !schedules[i].isPrimarySchedule);
		}
	}

    #endregion

}
