/*
 * Positions a marker on a schedule timeline and switches its visibility, drag hit-testing and line
 * colour to match the timeline state. Drag start and end are passed on to the owning panel.
 * Markers of type Target ignore the interactivity, text and drag calls. Initialize must run before
 * either SetPosition overload, because it caches the RectTransform that they move.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using TMPro;

public class UI_ScheduleCurTimeMarker : MonoBehaviour
{
    // Variables //
    // Public
    [HideInInspector] public RectTransform rect;
    // Serialized
    [SerializeField] private UnityEngine.UI.Image line;
    [SerializeField] private UnityEngine.UI.UI_Touchable dragTrigger;
    [SerializeField] private TextMeshProUGUI timeText;
    [SerializeField] private TimeMarker type;
    [SerializeField] private GameObject glowObject;
    // Non-serialized
    private UI_SchedulePanel panel;

    // Interface //
    public void Initialize(UI_SchedulePanel panel) {
        rect = GetComponent<RectTransform>();
        this.panel = panel;
    }
    public void SetPosition(float x) {
        // Only writes when x actually differs, and the current y is kept.
        if (rect.anchoredPosition.x != x) {
            rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
        }
    }

    public void SetPosition(Vector2 pos) {
        rect.anchoredPosition = pos;
    }

    public bool GetInteractivity() {
        // Target markers are never interactive; any other marker needs to be active and accepting
        // raycasts.
        if (type == TimeMarker.Target) return false;
        return gameObject.activeSelf && dragTrigger.raycastTarget;
    }

    public void SetInteractivity(TimelineState mode) {
        if (type == TimeMarker.Target) return;

        // Recording shows a black line that cannot be dragged, Replaying shows a red line that can
        // be dragged, and any other state hides the marker.
        switch(mode) {
            case TimelineState.Recording:
                gameObject.SetActive(true);
                dragTrigger.raycastTarget = false;
                if(line) line.color = Color.black;
                break;
            case TimelineState.Replaying:
                gameObject.SetActive(true);
                dragTrigger.raycastTarget = true;
                if(line) line.color = Color.red;
                break;
            default: 
                gameObject.SetActive(false);
                dragTrigger.raycastTarget = false;
                break;
        }
    }

    public void SetTimeText(string text) {
        if(type == TimeMarker.Target) return;

        if(timeText) timeText.text = text;
    }

    // Behavior Calls //
    public void OnDragStart() {
        if (type == TimeMarker.Target) return;
        // The marker's own type is passed so the panel can tell which marker is being dragged.
        panel.OnDragStart(type);
    }
    public void OnDragEnd() {
        if (type == TimeMarker.Target) return;
        panel.OnDragEnd();
    }
    public void OnHoverEnter() {
        // The glow only appears while the marker is interactive, so a non-draggable marker gives
        // no hover feedback.
        if(GetInteractivity() && glowObject)
            glowObject.SetActive(true);
    }
    public void OnHoverExit() {
        if(GetInteractivity() && glowObject)
            glowObject.SetActive(false);
    }

}
