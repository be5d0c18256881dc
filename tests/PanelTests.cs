/*
 * Drives the event queue and the UI panels of the base scene that Game.Start loads, reading their
 * state after Game.Run advances time. Panels are fetched by group and name and their text is read
 * from TextMeshPro children. Message buttons are located by their label and clicked as a pointer
 * would click them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The event queue and the panels of the base scene: show and hide, message pop-up, tooltips and notices.</summary>
public class PanelTests
{
	/// <summary>
	/// Returns the text of the TextMeshPro label on the panel's child at the given path.
	/// </summary>
	static string Text(Component panel, string child)
	{
		return panel.transform.Find(child).GetComponent<TextMeshProUGUI>().text;
	}

	/// <summary>
	/// Returns the first button under the panel whose legacy Text label matches exactly, or null if
	/// none does. GetComponentsInChildren skips inactive buttons here, so a hidden button counts as
	/// absent.
	/// </summary>
	static GameObject MessageButton(MessagePanel panel, string label)
	{
		foreach (Button button in panel.GetComponentsInChildren<Button>())
			if (button.GetComponentInChildren<Text>().text == label) return button.gameObject;
		return null;
	}

	[Fact]
	public void EventQueueRunsEventsInOrderWaitingForTheirTimeOrCompletion()
	{
		Game.Start();
		EventManager em = Object.FindObjectOfType<EventManager>();
		var log = new List<string>();
		// "first" is inserted at the front and runs at once, then "timed" runs and holds the queue
		// for 1 s, and then "manual" runs and holds it until completed. Completing "timed"
		// afterwards changes nothing; only completing "manual" lets "last" run.
		em.AddTimedEvent("timed", () => log.Add("timed"), 1f);
		em.AddManuallyCompletedEvent("manual", () => log.Add("manual"));
		em.AddImmediateEvent("last", () => log.Add("last"));
		em.AddImmediateEvent("first", () => log.Add("first"), EventInsertionType.First);
		Game.Run(0.5f);
		Assert.Equal(new[] { "first", "timed" }, log);
		Game.Run(1f);
		Assert.Equal(new[] { "first", "timed", "manual" }, log);
		em.OnEventCompleted("timed");
		Game.Run(0.5f);
		Assert.Equal(3, log.Count);
		em.OnEventCompleted("manual");
		Game.Run(0.1f);
		Assert.Equal(new[] { "first", "timed", "manual", "last" }, log);
	}

	[Fact]
	public void PanelsShowAndHideThroughTheirAnimatorEvenWhilePaused()
	{
		Game.Start();
		BasePanel panel = Game.Panel<BasePanel>(PanelGroupType.System, "autoSaving");
		Assert.False(panel.gameObject.activeSelf);
		// Show activates the object at once, but IsVisible turns true only after the show
		// animation, which still finishes within half a second at timeScale 0.
		Time.timeScale = 0;
		panel.Show();
		Assert.True(panel.gameObject.activeSelf);
		Assert.False(panel.IsVisible());
		Game.Run(0.5f);
		Assert.True(panel.IsVisible());

		// Showing the panel again mid-hide leaves it active and visible; only a finished hide
		// deactivates the object.
		panel.Hide();
		Game.Run(0.1f);
		panel.Show();
		Game.Run(1f);
		Assert.True(panel.gameObject.activeSelf);
		Assert.True(panel.IsVisible());
		panel.Hide();
		Game.Run(0.5f);
		Assert.False(panel.IsVisible());
		Assert.False(panel.gameObject.activeSelf);
		Time.timeScale = 1;

		// GetPanel returns null for an unknown name, and GetPanels skips it: three names give two
		// panels.
		Assert.Null(Game.um.GetPanel(PanelGroupType.System, "nothing"));
		Assert.Equal(2, Game.um.GetPanels(PanelGroupType.System, "title", "nothing", "settings").Count);
		Assert.NotNull(Game.um.GetPanel(PanelGroupType.Editing, "timeline"));
	}

	[Fact]
	public void AGroupStartingHiddenAndDisabledStillFindsItsPanels()
	{
		EngineLoop.Reset();
		BasePanelGroup group = new GameObject("group").AddComponent<BasePanelGroup>();
		BasePanel panel = new GameObject("panel").AddComponent<BasePanel>();
		panel.transform.SetParent(group.transform, false);
		// Initialize leaves the group inactive, yet GetPanel still returns its child panel.
		group.Initialize();
		Assert.False(group.gameObject.activeSelf);
		Assert.Same(panel, group.GetPanel("panel"));
	}

	[Fact]
	public void MessagePopupWaitsInTheQueueAndItsButtonsRunTheirActionsOrHideIt()
	{
		Game.Start();
		EventManager em = Object.FindObjectOfType<EventManager>();
		var log = new List<string>();
		MessagePanel message = Game.Panel<MessagePanel>(PanelGroupType.System, "message");
		// The popup is queued as an event, so "after" waits until OK hides it; the popup shows one
		// button with its fixed title and text.
		Game.um.OnShowMessagePopup();
		em.AddImmediateEvent("after", () => log.Add("after"));
		Game.Run(1f);
		Assert.True(message.IsVisible());
		Assert.Single(message.GetComponentsInChildren<Button>());
		Assert.Equal("Pop up", Text(message, "messageTitleText"));
		Assert.Equal("Pop Up test", Text(message, "messageContentText"));
		Assert.Empty(log);
		PointerDevice.Click(MessageButton(message, "OK"));
		Game.Run(1f);
		Assert.False(message.IsVisible());
		Assert.Equal(new[] { "after" }, log);

		// A button with an action runs it and leaves the panel open; a button with a null action
		// hides the panel.
		message.ShowPanel("Leave", "Leave the case?", Tuple<string, UnityAction>.Create("Yes", () => log.Add("yes")), Tuple<string, UnityAction>.Create("No", null));
		Game.Run(1f);
		PointerDevice.Click(MessageButton(message, "Yes"));
		Assert.Equal("yes", log[1]);
		Assert.True(message.IsVisible());
		PointerDevice.Click(MessageButton(message, "No"));
		Game.Run(1f);
		Assert.False(message.IsVisible());

		// Given one label, the panel shows only that button.
		message.ShowPanel("Note", "One button", Tuple<string, UnityAction>.Create("OK", null));
		Game.Run(1f);
		Assert.Null(MessageButton(message, "No"));
		Assert.NotNull(MessageButton(message, "OK"));
	}

	[Fact]
	public void TooltipsShowWhereThePointerEntersAndOnlyOneKindAtATime()
	{
		Game.Start();
		UIManager um = Game.um;
		BasePanel title = Game.Panel<BasePanel>(PanelGroupType.System, "title");
		GameObject hint = new GameObject("Hint");
		hint.AddComponent<RectTransform>();
		hint.transform.SetParent(title.transform, false);
		hint.transform.position = new Vector3(300, 200, 0);
		UI_TooltipTrigger trigger = hint.AddComponent<UI_TooltipTrigger>();
		// The trigger's offset (0, 40) is added to the hint's position (300, 200), placing the
		// tooltip at (300, 240).
		Scenes.Set(trigger, "offset", new Vector2(0, 40));
		trigger.Initialize("UI/Settings/Windowed", title, TooltipType.Knowledge);
		UI_TooltipPanel tooltip = Game.Panel<UI_TooltipPanel>(PanelGroupType.System, "tooltip");
		UI_ScheduleTooltipPanel schedule = Game.Panel<UI_ScheduleTooltipPanel>(PanelGroupType.System, "scheduleTooltip");

		PointerDevice.Enter(hint);
		Game.Run(0.5f);
		Assert.True(tooltip.IsVisible());
		Assert.Equal("Windowed", Text(tooltip, "mainText"));
		Assert.Equal(new Vector2(300, 240), tooltip.GetComponent<RectTransform>().anchoredPosition);

		// Showing the schedule tooltip hides the knowledge one, and moving the pointer off then
		// hides the schedule tooltip.
		um.ShowScheduleTooltip("Noon", "At the well", new Vector2(500, 600), new Vector2(0.5f, 0));
		Game.Run(0.5f);
		Assert.True(schedule.IsVisible());
		Assert.False(tooltip.IsVisible());
		Assert.Equal(new Vector2(500, 192), schedule.GetComponent<RectTransform>().anchoredPosition);

		PointerDevice.Exit();
		Game.Run(0.5f);
		Assert.False(schedule.IsVisible());

		// With FreezeTooltip set, entering the hint shows no tooltip.
		um.FreezeTooltip = true;
		PointerDevice.Enter(hint);
		Game.Run(0.5f);
		Assert.False(tooltip.IsVisible());
	}

	[Fact]
	public void AutoSaveNoticeShowsForThreeSecondsAfterTheLatestSave()
	{
		GameManager gm = Game.Start();
		Game.Play("Gluttony Case", () => Level.Build());
		BasePanel notice = Game.Panel<BasePanel>(PanelGroupType.System, "autoSaving");
		// The notice lasts three seconds from the latest save. With saves at 0 s and 2 s it is
		// still up at 4 s and gone at 5.5 s, and the autosave records this level as the one to
		// continue.
		gm.AutoSave();
		Game.Run(2f);
		Assert.True(notice.IsVisible());
		gm.AutoSave();
		Game.Run(2f);
		Assert.True(notice.IsVisible());
		Game.Run(1.5f);
		Assert.False(notice.IsVisible());
		Assert.Equal("Gluttony Case", new SaveLoadManager().Load("AutoSaveGame").continueLevelId);
	}
}
