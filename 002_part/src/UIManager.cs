/*
 * Central hub for the game's canvas: it holds four panel groups (system, HUD, editing and
 * world-space), looks panels up by group and string id, and drives them through loading, level
 * start and the ending. Initialize sets gm, em and the groups the other methods use, and
 * AssignLevelDependentReferences needs a loaded level for its camera. Reinitilize allocates the
 * state arrays that the interaction-saving methods write to, so it must run before them. It also
 * keeps the three tooltips mutually exclusive behind a freeze flag, times the auto-save notice,
 * toggles the trailer video with mixer snapshot fades, and runs the ending sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using DialogueEditor;
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using UnityEngine.Audio;

public class UIManager : MonoBehaviour
{
	/// <summary>
	/// Static, so one canvas reference is shared by every instance; it is assigned in Initialize.
	/// </summary>
	public static Canvas canvas;

	[SerializeField]
	private BasePanelGroup systemGroup;
	[SerializeField]
	private BasePanelGroup hudGroup;
	[SerializeField]
	private LoadingPanel levelLoadingPanel;
	[SerializeField]
	private UI_TitleCardPanel titleCardPanel;
	[SerializeField]
	public ScreenShake uiScreenShake;
	[SerializeField]
	private PlayerActionPanel playerActionPanel;
	[SerializeField]
	private BasePanel autoSavingPanel;
	[SerializeField]
	private VideoPlayer videoPlayer;
	[SerializeField]
	private GameObject fpsCounter;
	[SerializeField]
	private BasePanel mailingListPanel;
	[SerializeField]
	private Button[] buttons;
	[SerializeField]
	private UI_Tab[] tabs;

	public AudioMixerSnapshot cinematicSnapshot;
	public AudioMixerSnapshot mainmenuSnapshot;
	public AudioMixerSnapshot gameplaySnapshot;
	public AudioMixerSnapshot introOutroSnapshot;

	public UI_SanctumPanel sanctumPanel;

	public GameObject tutorialObjectsParent;
	public StaticTutorialDialogueData tutorialDialogueData;

	[SerializeField]
	private UI_TutorialDialogueSlot tutorialDialogueSlot;

	[SerializeField]
	private BasePanelGroup editingGroup;
	[SerializeField]
	private BasePanelGroup worldSpaceGroup;
	private MapLabelPanel mapLabelPanel;
	private Camera worldSpaceUICamera;
	private Transform worldSpaceUICameraParent;

	private string loadedLevelName;
	private GameManager gm;
	private EventManager em;

	private Coroutine autoSaveRoutine;

	/// <summary>
	/// One flag per entry of buttons and tabs, by index, marking which entries
	/// EnableTargetInteractions turns back on; Reinitilize reallocates both arrays with every flag
	/// false.
	/// </summary>
	private bool[] buttons_states;
	private bool[] tabs_states;

	private CanvasScaler canvasScaler;

	private bool _freezeTooltip;
	/// <summary>
	/// While true, the show and hide tooltip methods return at once; clearing it hides all three
	/// tooltips, which works only because the field is already false when HideTooltip checks it.
	/// </summary>
	public bool FreezeTooltip
    {
		get => _freezeTooltip;
		set
        {
			_freezeTooltip = value;
			if(!value)
            {
				HideTooltip();
            }
        }
	}

	public void Initialize(GameManager gm, EventManager em)
	{
		this.gm = gm;
		this.em = em;

		systemGroup.Initialize();
		hudGroup.Initialize();
		editingGroup.Initialize();
		worldSpaceGroup.Initialize();

		systemGroup.AssignReferences(gm, this);

		// Demo builds use a different loading panel id; in either case a missing or wrongly typed
		// panel leaves the field null because of the as cast.
		if (GameManager.BuildMode == BuildMode.DEMO)
		{
			levelLoadingPanel = GetPanel(PanelGroupType.System, "demoLevelLoading") as LoadingPanel;
		}
		else
		{
			levelLoadingPanel = GetPanel(PanelGroupType.System, "levelLoading") as LoadingPanel;
		}
		titleCardPanel = GetPanel(PanelGroupType.System, "titleCard") as UI_TitleCardPanel;
		canvas = GetComponent<Canvas>();

		sanctumPanel.Initialize(gm, this);
		tutorialDialogueSlot.Initialize(gm.settingsController);

		// The FPS counter is shown only in DEV builds.
		fpsCounter.SetActive(GameManager.BuildMode == BuildMode.DEV);
	}

	/// <summary>
	/// Any interaction flags saved earlier are lost here, as both arrays are replaced.
	/// </summary>
	public void Reinitilize()
    {
		buttons_states = new bool[buttons.Length];
		tabs_states = new bool[tabs.Length];
		hudGroup.Reinitilize();
		uiScreenShake.Reinitilize();
	}

	/// <summary>
	/// Only sets flags, never clears them; entries absent from the serialized arrays are ignored.
	/// Flags build up until Reinitilize, so saving button A and later button B leaves both set.
	/// </summary>
	public void SaveTargetInteractions(Button[] targetButtons = null, UI_Tab[] targetTabs = null)
    {
		if(targetButtons != null)
        {
			for (int i = 0; i < targetButtons.Length; i++)
			{
				var index = GetButtonIndex(targetButtons[i]);
				if (index != -1)
				{
					buttons_states[index] = true;
				}
			}
		}

		if (targetTabs != null)
		{
			for (int i = 0; i < targetTabs.Length; i++)
			{
				var index = GetTabIndex(targetTabs[i]);
				if (index != -1)
				{
					tabs_states[index] = true;
				}
			}
		}
	}

	/// <summary>
	/// Linear search by reference; returns -1 when the button is not in buttons.
	/// </summary>
	int GetButtonIndex(Button button)
    {
		for (int i = 0; i < buttons.Length; i++)
		{
			if(button == buttons[i])
            {
				return i;
            }
		}
		return -1;
	}

	int GetTabIndex(UI_Tab tab)
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tab == tabs[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Sets interactable to true only for flagged entries and leaves the rest as they are, so after
	/// DisableInteractions only the saved ones become usable again.
	/// </summary>
	public void EnableTargetInteractions()
    {
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons_states[i])
				buttons[i].interactable = true;
		}
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs_states[i])
				tabs[i].Interactable = true;
		}
	}

	public void EnableInteractions()
    {
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].interactable = true;
		}
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].Interactable = true;
		}
	}

	public void DisableInteractions()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].interactable = false;
		}
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].Interactable = false;
		}
	}

	public void UpdateTutorialDialogue(bool visible, string dialogueLine, bool end, UnityAction continueDialogue)
    {
		tutorialDialogueSlot.gameObject.SetActive(visible);
		if(visible)
        {
			tutorialDialogueSlot.UpdateDialogue(dialogueLine, end, continueDialogue);
        }
		//dialogue options buttons appear when tutorial dialogue slot is closed
		var dialoguePanel = GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
		// Runs whether or not the slot is visible, and relies on the HUD dialogue panel existing.
		dialoguePanel.ClearDialogueSlotsForTutorial();
	}

	//for tutorial only
	public void SimulateTutorialDialogueSlotClick()
    {
		tutorialDialogueSlot.ContinueDialogue();
    }

	public bool IsTutorialDialogueSlotActive
    {
		get => tutorialDialogueSlot.isActiveAndEnabled;
    }

	/// <summary>
	/// Any type not listed falls through the switch and yields null.
	/// </summary>
	public BasePanelGroup GetPanelGroup(PanelGroupType type)
	{
		BasePanelGroup group = null;
		switch (type)
		{
			case PanelGroupType.System:
				group = systemGroup;
				break;
			case PanelGroupType.HUD:
				group = hudGroup;
				break;
			case PanelGroupType.Editing:
				group = editingGroup;
				break;
			case PanelGroupType.WorldSpace:
				group = worldSpaceGroup;
				break;
		}
		return group;
	}

	//null if search fails
	public BasePanel GetPanel(PanelGroupType type, string panelID)
	{
		var group = GetPanelGroup(type);
		if (group == null)
		{
			return null;
		}
		return group.GetPanel(panelID);
	}

	//returns empty list if type given is not valid
	public List<BasePanel> GetPanels(PanelGroupType type, params string[] panelNames)
	{
		var list = new List<BasePanel>();

		for (int i = 0; i < panelNames.Length; i++)
		{
			var panel = GetPanel(type, panelNames[i]);
			if (panel != null)
			{
				list.Add(panel);
			}
		}
		return list;
	}

	public bool OnPanelShown(BasePanel panel)
	{
		return true;
	}

	/// <summary>
	/// Hiding the panel with id "message" completes the manually completed "showMessage" event that
	/// OnShowMessagePopup queues; other ids change nothing, and the result is true in each case.
	/// </summary>
	public bool OnPanelHidden(BasePanel panel)
	{
		var id = panel.ID;

		switch (id)
		{
			case "message":
				em.OnEventCompleted("showMessage");
				break;
		}

		return true;
	}

	public void OnGameLoaded()
	{
		var titlePanel = GetPanel(PanelGroupType.System, "title");
		titlePanel.Show();
		var loadingPanel = GetPanel(PanelGroupType.System, "titleLoading");
		loadingPanel.Hide();
	}

	public void OnLoadingStarted(string levelName)
	{
		// Hides the ending cinematic if it is still visible, then picks loading music by level
		// name; only the exact name below gets the ending loading music.
		if(GetPanel(PanelGroupType.System, "endingCinematic").IsVisible())
        {
			GetPanel(PanelGroupType.System, "endingCinematic").Hide();
		}

		if (levelName == "Cathedral Case Ending")
		{
			MasterAudio.FireCustomEvent("MusicEndingLoading", this.transform);
		}
		else
		{
			MasterAudio.FireCustomEvent("MusicMainMenu", this.transform);
		}

		// Kept so OnLevelStart can show it on the title card.
		loadedLevelName = levelName;
		levelLoadingPanel.ShowForSpecificLevel(levelName);
		var titlePanel = GetPanel(PanelGroupType.System, "title");
		titlePanel.Hide();
	}

	public bool loadingPanelIsVisible()
	{
		return levelLoadingPanel.IsVisible();
		
	}

	public void AssignLevelDependentReferences()
	{
		hudGroup.AssignReferences(gm, this);
		editingGroup.AssignReferences(gm, this);
		worldSpaceGroup.AssignReferences(gm, this);
		// Needs the level controller of a loaded level for its camera.
		playerActionPanel.SetCamera(gm.levelController.GetCamera());
	}

	public void OnLevelLoaded()
	{
		// The mailing list panel appears only in the DEMO_1 demo build.
		if(GameManager.BuildMode == BuildMode.DEMO)
        {
			if(GameManager.DemoType == DemoType.DEMO_1)
            {
				mailingListPanel.Show();
			}
		}
		levelLoadingPanel.OnLoadingComplete();
	}

	public void OnLevelStart()
	{
		playerActionPanel.Hide();
		// Gameplay fires level start events, shows the title card and HUD and the title music, and
		// moves to the gameplay snapshot only once dialogue is cleared; Editing hides the HUD and
		// shows the editing and world-space groups and their panels. Any other mode only hides the
		// player action panel and starts the demo timer.
		switch (GameManager.Mode)
		{
			case GameMode.Gameplay:
				gm.TriggerLevelStartEvents();
				titleCardPanel.Show(loadedLevelName);
				GetPanelGroup(PanelGroupType.HUD).Show();
				MasterAudio.FireCustomEvent("GraveyardTitle", this.transform);

				if(gm.dialogueController.DialogueCleared)
                {
					gm.audioController.TriggerGameplaySnapshot();
				}

				break;
			case GameMode.Editing:
				GetPanelGroup(PanelGroupType.HUD).Hide();
				editingGroup.Show();
				worldSpaceGroup.Show();
				// GetPanels leaves out ids it cannot find, so the ForEach never touches a null
				// panel.
				GetPanels(PanelGroupType.Editing, "timeline", "schedule", "recording", "recordingFileIO").ForEach(panel => panel.Show());
				GetPanel(PanelGroupType.WorldSpace, "maplabel").Show();
				break;
		}

		gm.StartDemoTimer();
	}

	protected void OnTitleCardfinished()
	{
		gm.TriggerLevelStartEvents();
	}

	public void OnShowMessagePopup()
	{
		var messagePanel = GetPanel(PanelGroupType.System, "message") as MessagePanel;
		// The popup is built inside the action, so it shows only when the event manager runs
		// "showMessage", which is inserted first in its queue.
		var showPopup = new UnityAction(() => {
			messagePanel.ShowPanel("Pop up", "Pop Up test",
				Tuple<string, UnityAction>.Create("OK", null));
		});
		em.AddManuallyCompletedEvent("showMessage", showPopup, EventInsertionType.First);
	}

	public void ShowSingularTimeline()
	{
		gm.replayController.ShowIndividualReplay(false);
	}

	public void HideCombinedTimeline()
	{
		gm.replayController.HideReplay();
	}

	/// <summary>
	/// Shows the general tooltip and hides the schedule and accusation tooltips, so only one of the
	/// three is visible; the other two show methods follow the same pattern, and all do nothing
	/// while frozen.
	/// </summary>
	public void ShowTooltip(string tooltipText, Vector2 pos, Vector2 pivot)
	{
		if (FreezeTooltip) return;
		var panel = GetPanel(PanelGroupType.System, "tooltip") as UI_TooltipPanel;
		panel.Show(tooltipText, pos, pivot);
		GetPanel(PanelGroupType.System, "scheduleTooltip").Hide();
		GetPanel(PanelGroupType.System, "accusationTooltip").Hide();
	}

	public void HideTooltip()
	{
		if (FreezeTooltip) return;
		GetPanel(PanelGroupType.System, "tooltip").Hide();
		GetPanel(PanelGroupType.System, "scheduleTooltip").Hide();
		GetPanel(PanelGroupType.System, "accusationTooltip").Hide();
	}

	public void ShowScheduleTooltip(string titleText, string tooltipText, Vector2 pos, Vector2 pivot)
	{
		if (FreezeTooltip) return;
		var panel = GetPanel(PanelGroupType.System, "scheduleTooltip") as UI_ScheduleTooltipPanel;
		panel.Show(titleText, tooltipText, pos, pivot);
		GetPanel(PanelGroupType.System, "tooltip").Hide();
		GetPanel(PanelGroupType.System, "accusationTooltip").Hide();
	}

	public void ShowAccusationTooltip(string tooltipText, Vector2 pos, Vector2 pivot)
    {
		if (FreezeTooltip) return;
		var panel = GetPanel(PanelGroupType.System, "accusationTooltip") as UI_TooltipPanel;
		panel.Show(tooltipText, pos, pivot);
		GetPanel(PanelGroupType.System, "tooltip").Hide();
		GetPanel(PanelGroupType.System, "scheduleTooltip").Hide();
	}

	/// <summary>
	/// Replaces the text without moving the panel and ignores FreezeTooltip, so a frozen tooltip's
	/// text can still change.
	/// </summary>
	public void ForceTooltipText(string tooltipText)
	{
		var panel = GetPanel(PanelGroupType.System, "tooltip") as UI_TooltipPanel;
		panel.AssignTooltipText(tooltipText);
	}

	public void ForceScheduleTooltipText(string titleText, string bodyText)
	{
		var panel = GetPanel(PanelGroupType.System, "scheduleTooltip") as UI_ScheduleTooltipPanel;
		panel.AssignTooltipText(titleText, bodyText);
	}

	/// <summary>
	/// Restarting the coroutine keeps the notice up for 3 seconds after the latest save; e.g. saves
	/// at t=0 and t=2 hide it at t=5.
	/// </summary>
	public void OnAutoSave()
	{
		if (autoSaveRoutine != null)
		{
			StopCoroutine(autoSaveRoutine);
		}

		autoSaveRoutine = StartCoroutine(ShowAutoSave());
	}

	private IEnumerator ShowAutoSave()
	{
		autoSavingPanel.Show();
		yield return new WaitForSeconds(3);
		autoSavingPanel.Hide();
		// Cleared so the next OnAutoSave does not try to stop a routine that has already finished.
		autoSaveRoutine = null;
	}

	public void PlayTrailer()
	{
		Cursor.visible = false;
		videoPlayer.enabled = true;
		TriggerCinematicSnapshot();
	}

	/// <summary>
	/// Returns early when the player is already disabled, so repeated calls do not show the cursor
	/// again or refire the main menu snapshot.
	/// </summary>
	public void StopTrailer()
	{
		if (!videoPlayer.enabled)
		{
			return;
		}
		Cursor.visible = true;
		videoPlayer.enabled = false;
		TriggerMainMenuSnapshot();
	}

	/// <summary>
	/// Skips a snapshot left unassigned and otherwise fades to it over 0.5 seconds; the other three
	/// trigger methods work the same way.
	/// </summary>
	public void TriggerCinematicSnapshot()
    {
		if (cinematicSnapshot)
		{
			cinematicSnapshot.TransitionTo(0.5f);
		}
	}

	public void TriggerMainMenuSnapshot()
    {
		if (mainmenuSnapshot)
		{
			mainmenuSnapshot.TransitionTo(0.5f);
		}
	}

	public void TriggerGameplaySnapshot()
    {
		if (gameplaySnapshot)
		{
			gameplaySnapshot.TransitionTo(0.5f);
		}
	}

	public void TriggerIntroOutroSnapshot()
    {
		if (introOutroSnapshot)
		{
			introOutroSnapshot.TransitionTo(0.5f);
		}
	}

	/// <summary>
	/// Logs and reports false when no video player is assigned; otherwise the player's enabled flag
	/// serves as the playing state.
	/// </summary>
	public bool AlreadyPlayingTrailer()
	{
		if (videoPlayer == null)
		{
			Debug.LogError("UI Manager: Video Player is null! Can't play trailer!");
			return false;
		}
		return videoPlayer.enabled;
	}

	/// <summary>
	/// Ready only while the HUD dialogue panel is hidden.
	/// </summary>
	public bool IsReadyForDemoEnd
    {
		get => !GetPanel(PanelGroupType.HUD, "dialogue").IsVisible();
    }

	/// <summary>
	/// Hides the HUD and shows the ending cinematic, passing OnGameCompleted to it as the callback.
	/// </summary>
	public void ShowEnding()
    {
		hudGroup.Hide();
		(GetPanel(PanelGroupType.System, "endingCinematic") as UI_CinematicPanel).Show(OnGameCompleted);
	}

	/// <summary>
	/// Unlocks the achievement, unloads the level and resets the game components before showing the
	/// title and credits panels.
	/// </summary>
	private void OnGameCompleted()
    {
		gm.achievementsController.UnlockAchievement("Age_of_Truth");
		gm.sceneController.UnloadCurrentLevel();
		gm.ReInitializeComponents();
		GetPanel(PanelGroupType.System, "title").Show();
		GetPanel(PanelGroupType.System, "credits").Show();
	}

	/// <summary>
	/// Caches the CanvasScaler on first use; 0 matches width, 1 matches height, and values in
	/// between blend the two.
	/// </summary>
	public void SetCanvasWidthHeightFactor(float widthHeight)
    {
		if(canvasScaler == null)
        {
			canvasScaler = GetComponent<CanvasScaler>();
        }
		canvasScaler.matchWidthOrHeight = widthHeight;
    }
}
