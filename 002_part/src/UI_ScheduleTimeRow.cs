using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using UnityEngine.EventSystems;

/// <summary>
/// A row of reusable time markers that follows the schedule's horizontal scroll and zoom, and
/// forwards left clicks to the panel while replaying.
/// </summary>
public class UI_ScheduleTimeRow : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField] UI_ScheduleTimeMarker template;
    [SerializeField] RectTransform scheduleRowParent;
    [SerializeField] Image tiledTimeMarker;
    [SerializeField] bool useZoomScale = true;
    List<UI_ScheduleTimeMarker> markers = new List<UI_ScheduleTimeMarker>();
    UI_ScheduleTimeMarker startMarker;

    UI_SchedulePanel panel;
    CanvasGroup cg;
    RectTransform rect;
    bool init;


    /// <summary>
    /// Falls back to 10 when no template is assigned, so callers always get a positive width.
    /// </summary>
    public float TemplateWidth {
        get {
            if(template != null) { return template.GetComponent<RectTransform>().sizeDelta.x; }
            else { return 10; }
        }
    }

    /// <summary>
    /// Must run before zoom or scroll updates; until it does, those calls return early because rect
    /// is unset.
    /// </summary>
    public void Initialize(UI_SchedulePanel panel) {
        if (template != null) {
            // Hides the template so it is never shown as a marker itself; markers are cloned from
            // it and activated separately.
            if (template.isActiveAndEnabled) { template.gameObject.SetActive(false); }
        }
        cg = GetComponent<CanvasGroup>();
        rect = GetComponent<RectTransform>();
        this.panel = panel;

        init = true;
    }

    /// <summary>
    /// Markers are pooled: extra ones are created only when needed and surplus ones are
    /// deactivated, never destroyed. An interval of zero or less gives a count that is zero,
    /// negative or overflowing, so it must be positive.
    /// </summary>
    public void GenerateMarkersInEngineTime(float startTime, float endTime, float interval) {
        // Ceiling keeps a partial final interval, e.g. 0 to 10 by 3 gives 4 markers at 0, 3, 6 and
        // 9.
        int count = Mathf.CeilToInt((endTime - startTime) / interval);

        for (int i = markers.Count; i < count; i++) {
            AddTimeMarker();
        }

        for (int i = 0; i < count; i++) {
            markers[i].gameObject.SetActive(true);
            markers[i].AssignEngineTimeText(startTime + i * interval);
        }
        for (int i = count; i < markers.Count; i++) {
            markers[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Times are (hour, minute) pairs. Markers run from the start up to but not including the end,
    /// e.g. 9:00 to 10:00 every 15 minutes gives 9:00, 9:15, 9:30 and 9:45.
    /// </summary>
    public void GenerateMarkersInWorldTime(Vector2Int startTime, Vector2Int endTime, int markerIntervalsInMinutes = 5, bool addStartMarker = false) {

        if (template == null) { return; } // if there's no time marker template, we dont know how many minutes this row encompasses

        int endMinutes = (endTime.x * 60) + endTime.y;				// just calculate how many minutes this row total encompasses
        int minutesCounter = (startTime.x * 60) + startTime.y;      // start off the time counter at the start time, just the total passed minutes

		int hourCounter = 0;
		int minCounter = 0;

		List<int> hourCounters = new List<int>();
		List<int> minCounters = new List<int>();

		// An interval of zero or less never advances i, so markerIntervalsInMinutes must be
		// positive.
		for (int i = minutesCounter; i < endMinutes; i += markerIntervalsInMinutes)
		{
			hourCounter = i / 60;   																																	// get the hour
			minCounter = i % 60;                                                                            															// get the remainder of the minutes, so we can display > .5 as "12:30", and "12:45" instead of "12:75"

			hourCounters.Add(hourCounter);																																// add these time markers to a queue list,
			minCounters.Add(minCounter);																																// we need to know how many out of all of them we actually need to assign in the next for loop
		}

        for (int i = markers.Count; i < hourCounters.Count; i++) {
            AddTimeMarker();
        }

        for (int i = 0; i < hourCounters.Count; i++) {
            markers[i].gameObject.SetActive(true);
            // Only index 0 gets the start-time offset.
            markers[i].AssignWorldTimeText(hourCounters[i], minCounters[i], i == 0);
        }
        for (int i = hourCounters.Count; i < markers.Count; i++) {
            markers[i].gameObject.SetActive(false);
        }

        // The start marker is not tracked in markers, so later pooling and zoom passes never touch
        // it; it is made once.
        if(addStartMarker && startMarker == null) {
            AddStartMarker();
        }
    }

    public void OnZoomScaleChanged(float z) {

        if (!init || !useZoomScale) {
            return;
        }
		// The whole row stretches with zoom while text and the tiled marker get the inverse scale,
		// so only spacing grows.
		rect.localScale = new Vector3(z, 1, 1);

		// Shows every Nth label where N is the rounded zoom, e.g. zoom 3 shows markers 0, 3, 6. A
		// zoom below 0.5 rounds to 0, and the countdown then goes negative so only the first label
		// is shown.
		int labelStep = Mathf.RoundToInt(z);
		float inverseZoom = 1 / (z);
		int count = 0;

		if (tiledTimeMarker) { tiledTimeMarker.rectTransform.localScale = new Vector3(inverseZoom, 1, 1); }

        for (int i = 0; i < markers.Count; i++) {
            markers[i].EnableTimeText(count == 0);
			markers[i].ScaleTimeText(inverseZoom);
			if (count == 0) { count = labelStep; }
			count--;	
        }
    }

    void AddStartMarker()
    {
        // Parented to this row's own rect, so it scrolls and zooms with the other markers.
        var marker = startMarker = Instantiate(template, rect);
        marker.gameObject.SetActive(true);
        marker.AssignStartText();
        // First sibling puts it ahead of the generated markers in the row's layout order.
        marker.GetComponent<RectTransform>().SetAsFirstSibling();
    }

    UI_ScheduleTimeMarker AddTimeMarker() {
        // Instantiate the pre-defined time marker UI prefab
        var marker = Instantiate(template, rect);
        markers.Add(marker);
        marker.gameObject.SetActive(true);
        return marker;
    }
    
    public void OnScheduleScrolled() {
        if(!init) { return; }
        // Copies only x from the schedule content so the row scrolls horizontally with it while
        // keeping its own y.
        rect.anchoredPosition = new Vector2(scheduleRowParent.anchoredPosition.x, rect.anchoredPosition.y);
    }

    public void SetInteractivity(TimelineState state) {
        if (cg) {
            // Clicks reach the row only while replaying; in other states raycasts pass through it.
            cg.blocksRaycasts = state == TimelineState.Replaying;
        }
    }
    #region Interfaces
    /// <summary>
    /// Only left presses skip time, and only after Initialize has supplied a panel.
    /// </summary>
    public void OnPointerDown(PointerEventData data) {
        if(data.button == PointerEventData.InputButton.Left && panel) {
            panel.SkipTimeToUIX();
        }
    }
    public void OnPointerUp(PointerEventData data) {
        
            if (data.button == PointerEventData.InputButton.Left && panel) {
                MasterAudio.FireCustomEvent("InvestigationPanel_Show", GetComponent<Transform>());
            }
    }
    #endregion
}
