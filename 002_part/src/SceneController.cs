using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;

public class SceneController : MonoBehaviour
{
	public void Initialize()
    {
		// Without this call the minimum scenes are not in activeScenes and the first unload pass
		// removes them.
		activeScenes.AddRange(minimumScenes);
	}

    /// <summary>
    /// Unloading must finish before loading starts; UpdateUnloadingState switches to loading only
    /// once every unload operation is done.
    /// </summary>
    void Update()
	{
		if (isUnloading)
		{
			UpdateUnloadingState();
		}
		else if (isLoading)
		{
			UpdateLoadingState();
		}
	}

	UnityAction loadCompleteAction = null;
	public void LoadBaseScenes(UnityAction loadCompleteAction)
    {
		// An empty id loads only the minimum scenes, with no level or audio scene.
		LoadScene("", loadCompleteAction);
    }
	public void LoadScene(string id, UnityAction loadCompleteAction)
	{
		// Only one callback is held; a second LoadScene before completion replaces the first one.
		this.loadCompleteAction = loadCompleteAction;

		//Remove the scene and it's audio from the to-be-unloaded list
		activeScenes.Remove(activeLevelScene);
		// Dropping the current level and its audio scene from activeScenes makes
		// UnloadInactiveScenes unload them.
		activeScenes.Remove(activeLevelScene + AUDIO_SUFFIX);

		//Unload all non-active scenes
		UnloadInactiveScenes();

		//Set the level to load after unloading is done
		nextSceneID = id;
		isUnloading = true;
	}
	public void UnloadInactiveScenes()
	{
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			if (!activeScenes.Contains(scene.name))
			{
				// UnloadSceneAsync returns null when Unity refuses the unload, so such scenes add
				// nothing to wait on.
				AsyncOperation op = SceneManager.UnloadSceneAsync(scene);
				if(op != null)
					unloadOps.Add(op);
			}
		}
		isUnloading = true;
	}
	public void LoadActiveScenes()
	{
		for (int i = 0; i < activeScenes.Count; i++)
		{
			Scene scene = SceneManager.GetSceneByName(activeScenes[i]);
			// GetSceneByName returns an invalid default Scene for scenes not loaded.
			if(scene == default(Scene) || !scene.isLoaded)
            {
				//Load the scene
				AsyncOperation op = SceneManager.LoadSceneAsync(activeScenes[i], LoadSceneMode.Additive);
				//Add the scene operation to the list of current operations.
				loadOps.Add(op);
			}
		}
	}
	/// <summary>
	/// Mean of progress over still-pending operations; finished ones are removed, so the value can
	/// drop, e.g. 0.9 and 0.3 give 0.6, and once the 0.9 one is removed it becomes 0.3.
	/// </summary>
	public float GetLoadingPercentage()
    {
		float p = 0;
		if (loadOps.Count == 0)
			return 0;
		for (int i = 0; i < loadOps.Count; i++)
		{
			p += loadOps[i].progress;
		}
		p /= loadOps.Count;

		return p;
	}
	public void SetPhysicalSceneActive()
    {
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(activeLevelScene));
    }
	public void SetSanctumSceneActive(string id)
    {
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(id));
	}

	//Scenes that are currently kept in the loaded state
	public List<string> activeScenes = new List<string>();
	//Scene IDs that are forced to be kept in the loaded state
	public List<string> minimumScenes = new List<string>();

	void UpdateActiveSceneList(string id)
	{
		//Copy all minimum scenes over
		activeScenes.Clear();
		// The Contains check keeps duplicates in minimumScenes from being added twice.
		for (int i = 0; i < minimumScenes.Count; i++)
		{
			//If the active scenes does not contain the min scene
			if (!activeScenes.Contains(minimumScenes[i]))
			{
				//Add it to the list
				activeScenes.Add(minimumScenes[i]);
			}
		}

		//No level scenes if there isn't a scene to load
		if (!string.IsNullOrEmpty(id) && !activeScenes.Contains(id))
		{
			// The audio scene goes in before the level itself, so it starts loading first.
			activeScenes.Add(id + AUDIO_SUFFIX);
			activeScenes.Add(id);
		}

		//Save active level scene only
		activeLevelScene = id;
	}
	//All scenes are being kept until unloaded successfully
	public List<AsyncOperation> unloadOps = new List<AsyncOperation>();
	void UpdateUnloadingState()
	{
		//Check if unloading operations are done
		for (int i = 0; i < unloadOps.Count; i++)
		{
			if (unloadOps[i].isDone)
			{
				// Entries are nulled, then removed in one pass, because removing inside the index
				// loop would skip elements.
				unloadOps[i] = null;
			}
		}
		unloadOps.RemoveAll(op => op == null);

		//Load next scene when unloading complete
		if (unloadOps.Count == 0)
		{
			//Update the list and load all new scenes
			UpdateActiveSceneList(nextSceneID);
			LoadActiveScenes();

			//Update State
			isLoading = true;
			isUnloading = false;
		}
	}

	//All scenes are loading until they are loaded successfully
	private const string AUDIO_SUFFIX = "_AUDIO";
	string activeLevelScene;
	public List<AsyncOperation> loadOps = new List<AsyncOperation>();
	void UpdateLoadingState()
	{
		for (int i = 0; i < loadOps.Count; i++)
		{
			if (loadOps[i].isDone)
			{
				loadOps[i] = null;
			}
		}
		loadOps.RemoveAll(op => op == null);

		//If all of our scene operations are done
		if (loadOps.Count == 0)
		{
			//Update the state
			isLoading = false;

			// The level scene becomes active only after all additive loads finish, since
			// SetActiveScene needs a loaded scene.
			if (!string.IsNullOrEmpty(activeLevelScene))
				SceneManager.SetActiveScene(SceneManager.GetSceneByName(activeLevelScene));

			//Invoke our event, if there is one
			if (loadCompleteAction != null)
			{
				// Cleared before invoking so the callback fires once, and a callback that starts a new
				// load keeps its own action.
				UnityAction action = loadCompleteAction;
				loadCompleteAction = null;
				action.Invoke();
			}
		}
	}

	bool isUnloading = false;
	bool isLoading = false;
	string nextSceneID;

	public string GetCurrentLevel()
	{
		return activeLevelScene;
	}

	/// <summary>
	/// Unlike LoadScene, this does not set isUnloading itself; UnloadInactiveScenes does, and the
	/// later load pass brings back only the minimum scenes.
	/// </summary>
	public void UnloadCurrentLevel()
    {
		//Remove the scene and it's audio from the to-be-unloaded list
		activeScenes.Remove(activeLevelScene);
		activeScenes.Remove(activeLevelScene + AUDIO_SUFFIX);

		//Unload all non-active scenes
		UnloadInactiveScenes();

		//Set the level to load after unloading is done
		nextSceneID = string.Empty;
	}
}
