using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts the game as the example does (its scenes), with its save folder in a fresh temporary directory, and steps
/// frames. A level's scene is registered by the test with the few objects that the job needs.
/// </summary>
static class Game
{
	public static GameManager gm;
	public static UIManager um;

	public static void Reset()
	{
		EngineLoop.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
	}

	/// <summary>From the splash to the title screen.</summary>
	public static GameManager Start(BuildMode mode = BuildMode.DEV, bool reset = true)
	{
		if (reset) Reset();
		Scenes.Start(mode);
		Run(1f);
		gm = UnityEngine.Object.FindObjectOfType<GameManager>();
		Press(KeyCode.Space);
		Until(() => (um = UnityEngine.Object.FindObjectOfType<UIManager>()) != null && um.GetPanel(PanelGroupType.System, "title") != null
			&& um.GetPanel(PanelGroupType.System, "title").IsVisible());
		Run(0.5f);
		return gm;
	}

	/// <summary>
	/// Registers the level's scene and chooses it as a new game from the title (for editing, through the title's Edit
	/// and the case's button, as the player does), then waits for it to start.
	/// </summary>
	public static LevelController Play(string level, Action build, GameMode mode = GameMode.Gameplay, bool newGame = true)
	{
		SceneManager.RegisterSceneBuilder(level, build);
		if (mode == GameMode.Editing) { Click("Edit"); Click(level); }
		else gm.OnLevelSelected(level, mode, newGame, true);
		Until(() => gm.levelController != null && GameManager.Mode == mode, 30f);
		Run(1f);
		// The loading panel's Continue starts the level, as the player does.
		PointerDevice.Click(GameObject.Find("Continue"));
		Run(1f);
		return gm.levelController;
	}

	/// <summary>Clicks the active object of that name, as the player does.</summary>
	public static void Click(string name)
	{
		Assert.True(PointerDevice.Click(GameObject.Find(name)), name);
	}

	public static T Panel<T>(PanelGroupType group, string id) where T : BasePanel
	{
		return (T)um.GetPanel(group, id);
	}

	public static void Run(float seconds) { EngineLoop.Run(seconds, 1f / 30f); }

	public static void Until(Func<bool> done, float seconds = 20f)
	{
		for (float t = 0; t < seconds && !done(); t += 1f / 30f) EngineLoop.Step(1f / 30f);
		Assert.True(done(), "timed out");
	}

	/// <summary>The exceptions logged while act runs.</summary>
	public static int Exceptions(Action act)
	{
		int errors = 0;
		Application.LogCallback count = (message, trace, type) => { if (type == LogType.Exception) errors++; };
		Application.logMessageReceived += count;
		try { act(); }
		finally { Application.logMessageReceived -= count; }
		return errors;
	}

	public static void Press(KeyCode key)
	{
		InputDevice.PressKey(key);
		EngineLoop.Step(1f / 30f);
		InputDevice.ReleaseKey(key);
		EngineLoop.Step(1f / 30f);
	}
}
