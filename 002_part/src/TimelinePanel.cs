/*
 * Shows and controls timeline playback. Each frame it refreshes a time label, a recording or
 * replaying status line and a progress slider from the timeline controller. Its buttons send play,
 * pause, rewind, fast forward and skip requests back to that controller. References come from
 * AssignReferences; if the controller has no central timeline, init is cleared and Update does
 * nothing. Play and pause buttons swap visibility with the paused state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class TimelinePanel : BasePanel
{
	CentralTimeline centralTimeline;

	[SerializeField] Text recordingStateLabel;
	[SerializeField] Text timeScaleLabel;
	[SerializeField] Slider timelineSlider;

	[SerializeField] Button pauseButton;
    [SerializeField] Button playButton;
    [SerializeField] Button rewindButton;
    [SerializeField] Button fastForwardButton;
    [SerializeField] Button beginningButton;
    [SerializeField] Button endButton;

    TimelineController tc;

	string timeMode = "";
	BaseActor selectedActor;
	UnityAction onHideTestimony;

	bool isDragging;
	bool disableDrag;

    #region Panel Setup
    public override void AssignReferences(GameManager gm, UIManager uiManager)
	{
		base.AssignReferences(gm, uiManager);

		tc = gm.timelineController;
		centralTimeline = tc.centralTimeline;
		selectedActor = gm.playerController.playerActor;
        onHideTestimony = gm.replayController.HideReplay;

        // Without a central timeline the per-frame updates are switched off, since they read from
        // it.
        if (centralTimeline == null) { init = false; }
    }
	public void OnExit()
	{
		if(onHideTestimony != null) { onHideTestimony(); }
	}
	#endregion

	#region Monobehaviour
	void Update()
	{
		if (!init) { return; }

		UpdateTimeLabel();
		OnRecordingStateChanged(centralTimeline.isRecording);

		// The slider is left alone while time is stopped.
		if (tc.GetTimeScale() != 0)
		{
			UpdateTimeSlider();
		}

	}

	void LateUpdate()
	{
		if (disableDrag)
		{
			// Cleared here, after Update has run, so Update in the same frame still sees the drag.
			isDragging = false;
			disableDrag = false;
		}
	}

	#endregion

	public void Refresh() {

	}

	#region OnEvents

	public void OnTimeScaleChanged(float scale, bool isPaused)
	{
		// Dragging wins over pausing, which wins over the numeric scale; e.g. scale 2 while
		// running gives "Time Scale: 2", and the label then reads "Time Scale: 2 Time: 3.50".
		if (isDragging)
		{
			timeMode = "SCROLLING";
		}
		else if(isPaused)
		{
			timeMode = "PAUSED";
		}
		else
		{
			timeMode = "Time Scale: " + scale;
		}

		UpdateButtonStates();
	}

    public void UpdateTimeLabel()
	{
		if(centralTimeline == null) {
			return;
		}
		timeScaleLabel.text = timeMode + " Time: " + centralTimeline.time.ToString("0.00");
    }

	public void UpdateTimeSlider()
	{
		if (!isDragging)
		{
			// The slider runs 0 to 1 as the fraction of elapsed time, e.g. 5 of 20 seconds gives
			// 0.25; it is skipped while dragging so the user's handle is not overwritten.
			timelineSlider.value = tc.GetCurTime() / tc.GetTotalTime();
		}
	}

	public void OnRecordingStateChanged(bool isRecording)
	{
        string curTime = tc.GetCurTime().ToString("0.00");
        string totalTime = tc.GetTotalTime().ToString("0.00");

        if (isRecording)
		{
			recordingStateLabel.text = "<color=red>Recording " + totalTime + "</color>";
		}
		else
		{
			recordingStateLabel.text = "Replaying " + curTime + "/" + totalTime;
		}
	}

	public void SetInteraction(TimelineState mode)
	{
		// Seeking controls work only while replaying.
		bool interactable = (mode == TimelineState.Replaying);

		timelineSlider.interactable = interactable;
		rewindButton.interactable = interactable;
		fastForwardButton.interactable = interactable;
		endButton.interactable = interactable;
		beginningButton.interactable = interactable;

		interactable = !(mode == TimelineState.Editing); // the above, replaying, or the new editing/paused mode

		playButton.interactable = interactable;
		pauseButton.interactable = interactable;
	}

    void UpdateButtonStates() {
        if (tc) {
            // Exactly one of play or pause is visible: play while paused, pause while running.
            playButton.gameObject.SetActive(tc.IsPaused);
        }
        if (tc) {
            pauseButton.gameObject.SetActive(!tc.IsPaused);
        }
    }

    public void OnPlay()
	{
		tc.IsPaused = false;

        UpdateButtonStates();
    }
	public void OnPause()
	{
		tc.IsPaused = true;

        UpdateButtonStates();
    }

	public void OnFastForward()
	{
        // Each fast forward raises the scale by 1 and never goes below 1, e.g. -2 becomes 1 and 2
        // becomes 3.
        float newTimeScale = Mathf.Max(1, selectedActor.time.timeScale + 1);
        SetTimeScale(newTimeScale);
	}

	public void OnRewind()
	{
        // Each rewind lowers the scale by 1 and never goes above -1, e.g. 2 becomes -1 and -1
        // becomes -2.
        float newTimeScale = Mathf.Min(-1, selectedActor.time.timeScale - 1);
        SetTimeScale(newTimeScale);
    }


    private void SetTimeScale(float timeScale) {
        tc.SetTimeScale(timeScale);
        UpdateButtonStates();
    }

    public void OnSkipToBeginning()
	{
		tc.SkipToBeginning();
	}

	public void OnSkipToEnd()
	{
		tc.SkipToEnd();
	}
	#endregion
}
