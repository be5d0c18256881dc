/*
 * Keeps an actor's path of waypoints in WaypointData and mirrors it into the scene: a line
 * renderer through every point, one pooled marker per point, one pooled segment between each
 * neighbouring pair, and map labels in Editing mode. Markers and segments report drags, inserts
 * and deletes back here; each edit changes the waypoint list, tells the actor's schedule
 * controller which index moved, then calls Refresh to rebuild the visuals and refresh the schedule
 * inspector. Initialize, AssignActor and AssignWaypointData must run before Refresh, because
 * UpdateWaypoints needs both an actor and the list. A separate index field tracks the waypoint the
 * actor is heading for during playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WaypointController : MonoBehaviour
{
    [SerializeField] private LineRenderer lineRenderer;

    [SerializeField] private GameObject waypointPrefab;

    [SerializeField] private GameObject waypointSegmentPrefab;

    [SerializeField] private FacingTargetMarker lookTarget;
    [SerializeField] private FacingTargetMarker turnTarget;

    /// <summary>
    /// These pools only grow; entries past the current waypoint count are deactivated and reused
    /// rather than destroyed.
    /// </summary>
    private readonly List<WaypointMarker> waypointMarkers = new List<WaypointMarker>();
    private readonly List<WaypointSegment> waypointSegments = new List<WaypointSegment>();

    /// <summary>
    /// Decides whether markers, segments and the line are shown on each Refresh; Show and Hide flip
    /// it.
    /// </summary>
    protected bool isVisible = true;

    public WaypointData waypointData;
    public Color32 colour;

    /// <summary>
    /// One marker reused to preview where a click on a segment would insert a point; it is created
    /// on the first hover.
    /// </summary>
    private WaypointMarker previewWaypoint;

    private MapLabelPanel mapLabels;

    private BaseActor actor;
    private UnityAction refreshScheduleInspector;

    /// <summary>
    /// Playback target index shared by GetWaypoint, OnArrival and the head-look and body-turn
    /// callbacks.
    /// </summary>
    private int index;

    private UnityAction<IDroppable> onWaypointEdit;

    [HideInInspector] public Action<Vector3, int> headLookCallback;
    [HideInInspector] public Action<Vector3, int> bodyTurnCallback;

    public void Initialize(GameManager gm, UIManager um, PlayerController pc, RecordingController rc, Color c)
    {
        // Either panel may be missing, so every later use is null-checked.
        mapLabels = um.GetPanel(PanelGroupType.WorldSpace, "maplabel") as MapLabelPanel;

        if (mapLabels)
        {
            // Labels start out letting raycasts through; OnStartEdit and OnEndEdit switch this
            // around drags and segment hovers.
            mapLabels.BlockRaycast = false;
        }

        UI_SchedulePanel schedulePanel = um.GetPanel(PanelGroupType.Editing, "schedule") as UI_SchedulePanel;

        if (schedulePanel)
        {
            refreshScheduleInspector = schedulePanel.OnRefreshInspector;
        }

        AssignWaypointColor(c);

        // In Gameplay the whole controller is hidden; only Editing sets up the look and turn
        // target markers.
        switch (GameManager.Mode)
        {
            case GameMode.Gameplay:
                gameObject.SetActive(false);
                break;
            case GameMode.Editing:
                gameObject.SetActive(true);
                // Look target marker
                lookTarget.Initialize(this, colour, true);
                turnTarget.Initialize(this, colour, false);
                break;
        }

        // EditWaypoint hands a marker to this handler so the player holds it as a droppable.
        onWaypointEdit = pc.HoldDroppableObject;
    }

    public void AssignActor(BaseActor actor)
    {
        this.actor = actor;
    }

    public void AssignWaypointData(WaypointData wd)
    {
        waypointData = wd;

        // An empty list is seeded with Start at the actor and End one unit forward, giving the two
        // points DeleteWaypoint requires; AssignActor must come first.
        if (waypointData.waypoints.Count == 0)
        {
            waypointData.waypoints.Add(new Waypoint("Start", actor.transform.position));
            waypointData.waypoints.Add(new Waypoint("End", actor.transform.position + Vector3.forward));
        }
    }

    public void AssignWaypointColor(Color c)
    {
        // Only the line's end colour is set; colour is kept for markers, labels and targets.
        lineRenderer.endColor = colour = c;
    }

    public void UpdateRecorderMode(TimelineState mode)
    {
        switch (mode)
        {
            // Colliders stay off while recording or replaying so markers and segments can't be
            // picked; entering Editing also rebuilds the visuals.
            case TimelineState.Inactive:
                SetCollisionEnabled(true);
                break;
            case TimelineState.Editing:
                SetCollisionEnabled(true);
                Refresh();
                break;
            case TimelineState.Recording:
            case TimelineState.Replaying:
                SetCollisionEnabled(false);
                break;
        }
    }

    /// <summary>
    /// The parameter is a marker position, not the playback index field.
    /// </summary>
    public void EditWaypoint(int index)
    {
        OnStartEdit();
        onWaypointEdit(waypointMarkers[index]);
    }

    public void FinishEditingWaypoints()
    {
        OnEndEdit();
    }

    public void OnStartEdit()
    {
        if (mapLabels)
        {
            mapLabels.BlockRaycast = false;
        }
    }

    public void OnEndEdit()
    {
        if (mapLabels)
        {
            mapLabels.BlockRaycast = true;
        }
    }

    public void OnClear()
    {
        // Deletes from the end down to index 2, keeping the first two; with 5 points, indices 4, 3
        // and 2 go. Going backwards keeps the remaining indices valid.
        for (int i = waypointData.waypoints.Count - 1; i > 1; i--)
        {
            DeleteWaypoint(i, false);
        }
        OnRestart();
        Refresh();
    }

    public void OnWaypointMarkerChanged(int index, Vector3 pos)
    {
        // Markers call this while dragged; the refresh moves the line, label and both adjoining
        // segments.
        waypointData.waypoints[index].point = pos;

        Refresh();
    }

    public void OnShowWaypointInsert(Vector3 pos)
    {
        if (previewWaypoint == null)
        {
            // The preview is built once, with collision off and selection unavailable.
            previewWaypoint = Instantiate(waypointPrefab, transform).GetComponent<WaypointMarker>();
            previewWaypoint.gameObject.SetActive(true);
            previewWaypoint.InitializePreview(this, colour);
        }
        else
        {
            previewWaypoint.gameObject.SetActive(true);
        }

        previewWaypoint.transform.position = pos;
    }

    public void OnHideWaypointInsert()
    {
        if (previewWaypoint != null)
        {
            previewWaypoint.gameObject.SetActive(false);
        }
    }

    public void InsertWaypoint(Vector3 pos, int startIndex, int endIndex)
    {
        var newWaypoint = new Waypoint();
        // The new point takes endIndex, pushing the old end point up one; inserting between 2 and
        // 3 gives "Point 3". Keypoints get tall markers.
        newWaypoint.label = "Point " + endIndex;
        newWaypoint.point = pos;
        newWaypoint.isKeypoint = true;

        waypointData.waypoints.Insert(endIndex, newWaypoint);

        // The schedule controller gets the index and the insert flag, since every later waypoint
        // has shifted by one.
        actor.scheduleController.UpdateWaypointIndexAfterModification(endIndex, true);

        Refresh();
    }

    public void DeleteWaypoint(int index, bool updateLabels = true)
    {
        // The path never drops below two points; the request is logged and ignored.
        if (waypointData.waypoints.Count <= 2)
        {
            Debug.LogError("WaypointController: Failed to delete waypoint. Must have at least 2 points!");
            return;
        }

        waypointData.waypoints.RemoveAt(index);

        actor.scheduleController.UpdateWaypointIndexAfterModification(index, false);

        Refresh();
    }

    public void SetCollisionEnabled(bool enabled)
    {
        for (int i = 0; i < waypointMarkers.Count; i++)
        {
            waypointMarkers[i].SetCollisionEnabled(enabled);
        }

        for (int i = 0; i < waypointSegments.Count; i++)
        {
            waypointSegments[i].SetCollisionEnabled(enabled);
        }
    }

    public void Show()
    {
        isVisible = true;
        Refresh();
    }

    public void Refresh()
    {
        // Points and markers first, then segments, then the inspector.
        UpdateWaypoints();
        UpdateWaypointSegments();
        if (refreshScheduleInspector != null) refreshScheduleInspector();
        lineRenderer.enabled = isVisible;
    }

    public void Hide()
    {
        // Hides everything without touching the data; Show restores it through Refresh.
        isVisible = false;
        for (int i = 0; i < waypointMarkers.Count; i++)
        {
            waypointMarkers[i].gameObject.SetActive(false);
            if (mapLabels)
            {
                // Label keys are the object name plus waypoint index, matching UpdateWaypoints.
                mapLabels.SetVisibility($"{name}{i}", false);
            }
        }
        for (int i = 0; i < waypointSegments.Count; i++)
        {
            waypointSegments[i].gameObject.SetActive(false);
        }

        lineRenderer.enabled = false;
    }

    public void UpdateWaypoints()
    {
        if (actor == null)
        {
            Debug.LogError("No actor assigned!");
            return;
        }

        lineRenderer.positionCount = waypointData.waypoints.Count;

        string labelName;

        for (int i = 0; i < waypointData.waypoints.Count; i++)
        {
            labelName = $"{name}{i}";

            // The line runs 0.1 above each point.
            lineRenderer.SetPosition(i, waypointData.waypoints[i].point + Vector3.up * 0.1f);

            // The pool grows on demand; every marker is re-initialized each pass so its index
            // matches its position after inserts and deletes.
            if (i >= waypointMarkers.Count)
            {
                var markerObject = Instantiate(waypointPrefab, transform);
                var marker = markerObject.GetComponent<WaypointMarker>();

                waypointMarkers.Add(marker);
            }

            waypointMarkers[i].Initialize(this, i, colour);
            waypointMarkers[i].transform.position = waypointData.waypoints[i].point;
            // Keypoints are drawn at height 1, other points at 0.5.
            if (waypointData.waypoints[i].isKeypoint)
            {
                waypointMarkers[i].transform.localScale = new Vector3(0.25f, 1f, 0.25f);
            }
            else
            {
                waypointMarkers[i].transform.localScale = new Vector3(0.25f, 0.5f, 0.25f);
            }

            waypointMarkers[i].gameObject.SetActive(isVisible);

            string label = waypointData.waypoints[i].label;

            // Blank labels get defaults written back into the data: first "Start", last "End",
            // others "New Point".
            if (string.IsNullOrEmpty(label))
            {
                if (i == 0)
                {
                    label = "Start";
                }
                else if (i == waypointData.waypoints.Count - 1)
                {
                    label = "End";
                }
                else
                {
                    label = "New Point";
                }
                waypointData.waypoints[i].label = label;
            }

            if (GameManager.Mode == GameMode.Editing)
            {
                if (mapLabels)
                {
                    mapLabels.SetLabel(labelName, actor.name, label, colour, waypointData.waypoints[i].point, this, i);
                }

                if (mapLabels) mapLabels.SetVisibility(labelName, isVisible);
            }
        }

        // Markers beyond the current count lose their labels and are hidden; going from 5 to 4
        // points hides marker 4.
        for (int i = waypointData.waypoints.Count; i < waypointMarkers.Count; i++)
        {
            labelName = $"{name}{i}";

            if (mapLabels)
            {
                mapLabels.RemoveLabel(labelName);
            }
            waypointMarkers[i].gameObject.SetActive(false);
        }
    }

    public void UpdateWaypointSegments()
    {
        // N points give N-1 segments, segment i spanning points i and i+1.
        for (int i = 0; i < waypointData.waypoints.Count - 1; i++)
        {
            if (i >= waypointSegments.Count)
            {
                var segObject = Instantiate(waypointSegmentPrefab, transform);
                var segment = segObject.GetComponent<WaypointSegment>();

                waypointSegments.Add(segment);

                segment.Initialize(this);
            }

            waypointSegments[i].SetSegment(waypointData.waypoints[i].point, waypointData.waypoints[i + 1].point, i, i + 1);
            waypointSegments[i].gameObject.SetActive(isVisible);
        }

        // Max guards an empty list, where Count - 1 would be -1.
        for (int i = Mathf.Max(0, waypointData.waypoints.Count - 1); i < waypointSegments.Count; i++)
        {
            waypointSegments[i].gameObject.SetActive(false);
        }
    }

    public Vector3 SetWaypointToIndex(int _index)
    {
        index = _index;
        return waypointData.waypoints[index].point;
    }

    public Vector3 GetWaypoint()
    {
        // Returns Vector3.zero once the index has run past the list, e.g. after deletes.
        if (index >= waypointData.waypoints.Count)
        {
            return Vector3.zero;
        }
        return waypointData.waypoints[index].point;
    }

    public void OnArrival()
    {
        // Stops at the last point, so repeated arrivals keep the index on End.
        if (index < waypointData.waypoints.Count - 1)
        {
            index++;
        }
    }

    public void OnRestart()
    {
        index = 0;
    }

    public void SetBodyTurnPosition(Vector3 pos)
    {
        // Target markers report positions through these callbacks, tagged with the current
        // playback index.
        if (bodyTurnCallback != null) bodyTurnCallback(pos, index);
    }

    public void SetHeadLookPosition(Vector3 pos)
    {
        if (headLookCallback != null) headLookCallback(pos, index);
    }

    public void SetLookTargetActive(bool active)
    {
        if (lookTarget)
        {
            lookTarget.gameObject.SetActive(active);
        }
    }

    public void SetTurnTargetActive(bool active)
    {
        if (turnTarget)
        {
            turnTarget.gameObject.SetActive(active);
        }
    }

    public void UpdateBodyTurnPosition(Vector3 pos, int index)
    {
        if (turnTarget)
        {
            // The turn target is flattened to the actor's height.
            pos.y = actor.transform.position.y;
            turnTarget.SetWaypointIndex(index);
            turnTarget.SetPosition(pos);
        }
    }

    public void UpdateHeadLookPosition(Vector3 pos, int index)
    {
        if (lookTarget)
        {
            lookTarget.SetWaypointIndex(index);
            lookTarget.SetPosition(pos);
        }
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    public int GetIndex()
    {
        return index;
    }
}
