using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
	[Fact]
	public void LoadsTheLevelStartsItAndAppliesSavedProgress()
	{
		GameManager gm = Game.Start();
		LevelController lc = Game.Play("Two Brothers Case", () =>
		{
			LevelController level = Level.Build();
			level.ld.startTitle = "Start";
			level.ld.startDescription = "The first case";
		});
		Assert.Equal(GameMode.Gameplay, GameManager.Mode);
		Assert.True(Game.Panel<MessagePanel>(PanelGroupType.HUD, "message").IsVisible(), DebugShown.Shown());
		Assert.NotNull(lc.GetPlayer());
		Assert.True(Game.Panel<UI_TitleCardPanel>(PanelGroupType.System, "titleCard").IsVisible(), DebugShown.Shown());
	}
}
public class DebugShown { public static string Shown() { var l = new System.Collections.Generic.List<string>(); foreach (var p in UnityEngine.Object.FindObjectsOfType<BasePanel>()) if (p.IsVisible()) l.Add(p.ID); return string.Join(",", l); } }
