/*
 * Turns edit, record and replay button presses into calls on actions registered under fixed string
 * keys in the base panel's actionDict. It also disables whichever button matches the timeline mode
 * already active. The timespan toggle forwards to the recording controller fetched in
 * AssignReferences.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordingPanel : BasePanel
{
    [SerializeField] private Button editButton;
    [SerializeField] private Button recordButton;
    [SerializeField] private Button playButton;
    [SerializeField] private Toggle timespanToggle;

    private RecordingController rc;

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        rc = gm.recordingController;
    }

    #region Button Responses
    public void OnEdit()
    {
        Debug.Log("Editing!");
        // Needs an action registered under "EditingMode"; the record and replay handlers likewise
        // need their own keys.
        actionDict["EditingMode"]();
    }

    public void OnRecord()
    {
        Debug.Log("Recording!");
        actionDict["RecordingMode"]();
    }

    public void OnReplay()
    {
        Debug.Log("Playing!");
        actionDict["ReplayingMode"]();
    }

    public void ResetTimespanRecordingState()
    {
        timespanToggle.SetValue(false);
    }

    public void SetTimespanRecordingActive(bool active)
    {
        rc.SetRecordTimespan(active);
    }
    #endregion

    public void UpdateButtonStates(TimelineState mode)
    {
        editButton.interactable = (mode != TimelineState.Editing);
        recordButton.interactable = (mode != TimelineState.Recording);
        playButton.interactable = (mode != TimelineState.Replaying);
    }
}
