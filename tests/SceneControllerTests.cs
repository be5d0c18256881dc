/*
 * Checks that SceneController loads its base scenes (the active boot scene and UI) additively,
 * then loads each level together with its "_AUDIO" scene, makes the level active, unloads the
 * previous level, and reports loading progress and callbacks. Each scene is registered as a
 * builder that creates one root object, whose presence shows the scene is loaded. The engine loop
 * is stepped until a callback fires.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneControllerTests
{
	SceneController controller;

	void Build()
	{
		EngineLoop.Reset();
		foreach (string name in new[] { "UI", "X", "X_AUDIO", "Y", "Y_AUDIO" })
		{
			string sceneName = name;
			SceneManager.RegisterSceneBuilder(sceneName, () => new GameObject(sceneName + " root"));
		}
		controller = new GameObject("SceneController").AddComponent<SceneController>();
		// Scenes on this list stay loaded when a level is unloaded.
		controller.minimumScenes.Add(SceneManager.GetActiveScene().name);
		controller.minimumScenes.Add("UI");
		controller.Initialize();
	}

	List<string> LoadedScenes()
	{
		var names = new List<string>();
		for (int i = 0; i < SceneManager.sceneCount; i++)
			if (SceneManager.GetSceneAt(i).isLoaded)
				names.Add(SceneManager.GetSceneAt(i).name);
		// Sorted, so that comparisons against the ordered lists ignore load order.
		names.Sort();
		return names;
	}

	static void StepUntil(System.Func<bool> done)
	{
		// At most 600 steps, and then the condition must hold.
		for (int i = 0; i < 600 && !done(); i++)
			EngineLoop.Step();
		Assert.True(done());
	}

	[Fact]
	public void LoadsLevelsAdditivelyAndUnloadsThePrevious()
	{
		Build();
		string boot = SceneManager.GetActiveScene().name;
		int baseLoaded = 0;
		controller.LoadBaseScenes(() => baseLoaded++);
		StepUntil(() => baseLoaded == 1);
		Assert.Equal(new[] { boot, "UI" }.OrderBy(n => n), LoadedScenes());

		int xLoaded = 0;
		var progress = new List<float>();
		controller.LoadScene("X", () => xLoaded++);
		// Samples progress before each step. At least one value strictly between 0 and 1 shows
		// that progress is reported partway through the load.
		for (int i = 0; i < 600 && xLoaded == 0; i++)
		{
			progress.Add(controller.GetLoadingPercentage());
			EngineLoop.Step();
		}
		Assert.Equal(1, xLoaded);
		Assert.Contains(progress, p => p > 0f && p < 1f);
		Assert.Equal(new[] { boot, "UI", "X", "X_AUDIO" }.OrderBy(n => n), LoadedScenes());
		Assert.Equal("X", SceneManager.GetActiveScene().name);
		Assert.Equal("X", controller.GetCurrentLevel());
		Assert.NotNull(GameObject.Find("X root"));

		int yLoaded = 0;
		controller.LoadScene("Y", () => yLoaded++);
		StepUntil(() => yLoaded == 1);
		// The extra second lets X's unload finish. X's callback must not have fired a second time.
		EngineLoop.Run(1f);
		Assert.Equal(1, xLoaded);
		Assert.Equal(1, yLoaded);
		Assert.Equal(new[] { boot, "UI", "Y", "Y_AUDIO" }.OrderBy(n => n), LoadedScenes());
		Assert.Null(GameObject.Find("X root"));

		controller.UnloadCurrentLevel();
		EngineLoop.Run(1f);
		Assert.Equal(new[] { boot, "UI" }.OrderBy(n => n), LoadedScenes());
	}

	[Fact]
	public void ALoadStartedFromTheCallbackKeepsItsOwnCallback()
	{
		Build();
		bool levelLoaded = false;
		// A level load started from the base-scene callback must still get its own callback.
		controller.LoadBaseScenes(() => controller.LoadScene("X", () => levelLoaded = true));
		EngineLoop.Run(2f);
		Assert.True(levelLoaded);
	}
}
