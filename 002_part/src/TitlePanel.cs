/*
 * Runs the title menu: a main button group and a level list group shown one at a time, plus a
 * background image that cross-fades to a sprite for the current, saved or hovered case. New Game
 * and Edit store a mode in nextMode and show the level list. The chosen level id is then passed
 * with that mode to the game manager's level selection. Build mode decides which buttons exist,
 * and saved data decides whether Continue shows. Settings hides this panel and opens the settings
 * panel, whose own Hide brings the title back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class TitlePanel : BasePanel
{
	[SerializeField] CanvasGroup mainButtonGroup;
	[SerializeField] CanvasGroup levelButtonGroup;

	[SerializeField] GameObject continueButton;
	[SerializeField] GameObject newGameButton;
	[SerializeField] GameObject resumeButton;
	[SerializeField] GameObject settingsButton;
	[SerializeField] GameObject editButton;

	[SerializeField] Image background;
	[SerializeField] Sprite twoBrotherCase;
	[SerializeField] Sprite graveyardCase;
	[SerializeField] Sprite cathedralCase;
	[SerializeField] Sprite cathedralCaseEnd;
	[SerializeField] float backgroundChangeSpeed = 3.5f;

	[SerializeField] UI_HoverButton UI_ButtontwoBrotherCase;
	[SerializeField] UI_HoverButton UI_ButtongraveyardCase;
	[SerializeField] UI_HoverButton UI_ButtoncathedralCase;

	CreditsPanel creditsPanel;
	SettingsPanel settingsPanel;
	UnityAction<string, GameMode, bool, bool> levelStartAction;
	GameMode nextMode;
	GameManager gm;

    private Coroutine setBackgroundRoutine;
    private string targetBackground;

    public override void Initialize() {
		base.Initialize();

		id = "title";

		// Hovering a case button previews its background; leaving it returns to the background for
		// the current or saved level.
		UI_ButtontwoBrotherCase.onPointerEnter = ShowBackground_TwoBrothers;
		UI_ButtongraveyardCase.onPointerEnter = ShowBackground_Gluttony;
		UI_ButtoncathedralCase.onPointerEnter = ShowBackground_Cathedral;

		UI_ButtontwoBrotherCase.onPointerExit = ShowBackground_ContinueLevel;
		UI_ButtongraveyardCase.onPointerExit = ShowBackground_ContinueLevel;
		UI_ButtoncathedralCase.onPointerExit = ShowBackground_ContinueLevel;

		// Demo builds lose Continue and New Game; only dev builds get Edit.
		continueButton.SetActive(!(GameManager.BuildMode == BuildMode.DEMO));
		newGameButton.SetActive(!(GameManager.BuildMode == BuildMode.DEMO));
		
		editButton.SetActive(GameManager.BuildMode == BuildMode.DEV);
	}

	public override void Show() {
		base.Show();

		gm.cursorController.SetToDefualt();
		gm.cursorController.Lock();

		mainButtonGroup.gameObject.SetActive(true);
		levelButtonGroup.gameObject.SetActive(false);

		if (gm != null)
		{
			// Continue needs a saved level id and is hidden during gameplay, where Resume shows
			// instead.
			continueButton.SetActive(!(string.IsNullOrEmpty(gm.data.continueLevelId)) && !(GameManager.Mode == GameMode.Gameplay));
			resumeButton.SetActive(GameManager.Mode == GameMode.Gameplay);
			ShowBackground_ContinueLevel();
		}
	}

	void ShowBackground_ContinueLevel()
	{
		// Any of the four known case names is shown directly; anything else falls back to the
		// saved continue level id.
		var level = gm.sceneController.GetCurrentLevel();

		switch(level)
		{
			case "Two Brothers Case":
				SetBackground("Two Brothers Case");
			break;

			case "Gluttony Case":
				SetBackground("Gluttony Case");
			break;

			case "Cathedral Case":
				SetBackground("Cathedral Case");
			break;

			case "Cathedral Case Ending":
				SetBackground("Cathedral Case Ending");
			break;

			default:
				SetBackground(gm.data.continueLevelId);
			break;

		}
	}

	void ShowBackground_TwoBrothers()
	{
		SetBackground("Two Brothers Case");
	}

	void ShowBackground_Gluttony()
	{
		SetBackground("Gluttony Case");
	}

	void ShowBackground_Cathedral()
	{
		SetBackground("Cathedral Case");
	}

	void SetBackground(string level)
	{
		// A null or empty id falls back to the first case's background.
		if (string.IsNullOrEmpty(level))
            level = "Two Brothers Case";

        // Asking again for the target already shown or fading in does nothing, so repeated hovers
        // do not restart the fade.
        if (targetBackground == level)
            return;

		targetBackground = level;
		// Only one fade runs at a time; a new target stops the old one partway through.
		if(setBackgroundRoutine != null) { StopCoroutine(setBackgroundRoutine); }
		setBackgroundRoutine = StartCoroutine(_SetBackground(level));
    }

	IEnumerator _SetBackground(string level)
	{
		Color color = background.color;
		float alpha = color.a;
		// Fades out from the current alpha, which may be partial if an earlier fade was stopped;
		// unscaled time keeps it moving while the game's time scale is zero. At speed 3.5 a full
		// fade takes about 0.29 seconds each way.
		while (alpha >= 0)
		{
			color = background.color;
			color.a = Mathf.Clamp01(alpha);
			alpha -= backgroundChangeSpeed * Time.unscaledDeltaTime;
			background.color = color;
			yield return null;
		}
		switch (level)
		{
			case "Two Brothers Case":
				background.sprite = twoBrotherCase;
				break;

			case "Gluttony Case":
				background.sprite = graveyardCase;
				break;

			case "Cathedral Case":
				background.sprite = cathedralCase;
				break;

			case "Cathedral Case Ending":
				background.sprite = cathedralCaseEnd;
				break;
			default:
				// Unknown ids, including a saved id that is not one of the cases, show the first
				// case's sprite.
				background.sprite = twoBrotherCase;
				break;
		}
		alpha = 0;
		while (alpha <= 1)
		{
			color = background.color;
			color.a = Mathf.Clamp01(alpha);
			alpha += backgroundChangeSpeed * Time.unscaledDeltaTime;
			background.color = color;
			yield return null;
		}
		// The loop exits once alpha passes 1, with the last written value still below it, so full
		// opacity is set here.
		color.a = 1;
		background.color = color;
		setBackgroundRoutine = null;
	}

	public override void Hide()
	{
		base.Hide();
		gm.cursorController.Unlock();
	}

	public override void AssignReferences(GameManager gm, UIManager uiManager)
	{
		base.AssignReferences(gm, uiManager);

		this.gm = gm;
		settingsPanel = uiManager.GetPanel(PanelGroupType.System, "settings") as SettingsPanel;
        creditsPanel = uiManager.GetPanel(PanelGroupType.System, "credits") as CreditsPanel;
        levelStartAction = gm.OnLevelSelected;

		// Passing true includes inactive children, so components under hidden objects such as the
		// level list group are subscribed too.
		var saveDisplayComponents = GetComponentsInChildren<SaveLoadComponent>(true);
        for (int i = 0; i < saveDisplayComponents.Length; i++) {
            gm.OnLoadData += saveDisplayComponents[i].GetComponent<SaveLoadComponent>().OnLoadData;
        }
        gm.onLoadCredits = OnCredits;
	}

	#region Selections

	public void OnResume()
	{
		gm.SetPause(false);
	}

	public void OnNewGame()
	{
		nextMode = GameMode.Gameplay;
		OnShowLevelList();
	}

	public void OnContinue()
    {
		nextMode = GameMode.Gameplay;
		// Starts the saved level straight away in gameplay mode, passing false as the third flag
		// where OnLevelSelected passes true.
		levelStartAction(gm.data.continueLevelId, nextMode, false, true);
	}

	public void OnEdit()
	{
		nextMode = GameMode.Editing;
		OnShowLevelList();
	}

	public void OnShowLevelList(){
		levelButtonGroup.gameObject.SetActive(true);
		mainButtonGroup.gameObject.SetActive(false);
	}

	public void OnShowMainMenu(){
		levelButtonGroup.gameObject.SetActive(false);
		mainButtonGroup.gameObject.SetActive(true);
	}

	public void OnSettings()
	{
		// Hide unlocks the cursor, so it is reset and locked again before settings open.
		Hide();
		gm.cursorController.SetToDefualt();
		gm.cursorController.Lock();
		settingsPanel.Show();
	}

    public void OnCredits() {
        creditsPanel.Show();
    }

	public void OnQuit()
	{
		Application.Quit();
	}

	public void OnLevelSelected(string id){
		// Uses the mode stored by OnNewGame or OnEdit.
		levelStartAction(id, nextMode, true, true);
	}

	public void OnBackSelected(){
		OnShowMainMenu();
	}
	#endregion
}
