/*
 * A selectable UI row that shows one waypoint's character name and editable label, and writes
 * edits straight into the waypoint list of the WaypointController it was given. AssignData must
 * run before any change handler, because those handlers index that list with the stored index. The
 * name and the input field are shown only while that waypoint is a keypoint.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapLabelElement : Selectable
{
    [SerializeField]
    private TextMeshProUGUI characterLabel;

    [SerializeField]
    private UI_InputField labelInputField;

    [SerializeField]
    private Image bg = default;

    private WaypointController wc;
    
    private int index;

    public void Initialize(MapLabelPanel panel)
    {

    }

    public void SetVisibility(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    public void AssignData(string characterName, string labelName, Color c, WaypointController wc, int index)
    {
        this.wc = wc;
        this.index = index;

        characterLabel.text = characterName;
        labelInputField.text = labelName;
        // Multiplies all four channels, alpha included, so e.g. (1, 0.4, 0, 1) becomes (0.75, 0.3,
        // 0, 0.75).
        bg.color = c * 0.75f;

        UpdateKeypointState();
    }

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
    }

    public void OnLabelTextChanged(string newText)
    {
        wc.waypointData.waypoints[index].label = newText;
    }

    public void OnKeypointToggle(bool isKeypoint)
    {
        wc.waypointData.waypoints[index].isKeypoint = isKeypoint;
        // The controller is refreshed only after the keypoint flag changes; label text edits do
        // not call this.
        wc.UpdateWaypoints();
        UpdateKeypointState();
    }

    private void UpdateKeypointState()
    {
        var isKeypoint = wc.waypointData.waypoints[index].isKeypoint;
        characterLabel.gameObject.SetActive(isKeypoint);
        labelInputField.gameObject.SetActive(isKeypoint);
    }
}
