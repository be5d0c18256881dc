/*
 * Initialize fills a table from command name to action, each action closing over the GameManager
 * and UIManager passed in, and then hides the console. ProcessCommand splits the input field's
 * text on spaces, looks up the first word and hands the second word, or an empty string, to the
 * action. Initialize must run before ProcessCommand, since the table is empty until then. A
 * command that throws, for example on a bad number, is logged as a warning and the console keeps
 * running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Developer console: a typed line runs one of the debug actions that InputController and
/// DebugController bind to keys, named after the method it calls, e.g. "SetTimeScale 2".
/// </summary>
public class ConsoleController : MonoBehaviour
{
    [SerializeField]
    private UI_InputField inputField;

    /// <summary>
    /// Uses the default string comparer, so names are case-sensitive: "skip" is logged as unknown.
    /// </summary>
    private readonly Dictionary<string, UnityAction<string>> commands = new Dictionary<string, UnityAction<string>>();

    public bool isVisible
    {
        get { return inputField.gameObject.activeSelf; }
        set { inputField.gameObject.SetActive(value); }
    }

    public void Initialize(GameManager gm, UIManager um)
    {
        // Fetched once here; if the panel is not a UI_DialoguePanel, dp is null, and Skip or
        // SkipIntermittently then throw and are logged by ProcessCommand.
        UI_DialoguePanel dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;

        // Level objects are read when a command runs, since the console starts before any level.
        commands.Clear();
        commands.Add("LoadNextLevel", arg => gm.LoadNextLevel());
        commands.Add("OnDemoFinished", arg => gm.OnDemoFinished());
        commands.Add("LoadScene", arg => SceneManager.LoadScene(0));
        commands.Add("ResetTutorials", arg => { gm.tutorialController.ResetTutorials(); um.EnableInteractions(); });
        commands.Add("SetUHDResolution", arg => gm.settingsController.SetUHDResolution());
        commands.Add("Set1610Resolution", arg => gm.settingsController.Set1610Resolution());
        commands.Add("Skip", arg => dp.Skip());
        commands.Add("SkipIntermittently", arg => dp.SkipIntermittently());
        commands.Add("CheatAccuse", arg => gm.interrogationController.CheatAccuse());
        commands.Add("CheatConfession", arg => gm.interrogationController.CheatConfession());
        commands.Add("ShowEnding", arg => um.ShowEnding());
        commands.Add("ToggleCamMode", arg => gm.levelController.GetCamera().GetComponent<CameraMovementController>().ToggleCamMode());
        // float.Parse follows the current culture; a missing argument arrives as "", which throws
        // and is logged.
        commands.Add("SetTimeScale", arg => gm.timelineController.SetTimeScale(float.Parse(arg)));
        commands.Add("SetParticleObjectVisiblity", arg => gm.levelController.GetEvidence().ForEach(e => e.SetParticleObjectVisiblity(bool.Parse(arg))));
        commands.Add("SetLOSFunction", arg => gm.levelController.GetActors().ForEach(a => a.SetLOSFunction(bool.Parse(arg), a.scheduleController != null && a.scheduleController.isPrimarySchedule)));
        // Enum.Parse is case-sensitive, and every RoofController found in the loaded scenes gets
        // the same fade.
        commands.Add("Fade", arg => Array.ForEach(FindObjectsOfType<RoofController>(), r => r.Fade((FadeType)Enum.Parse(typeof(FadeType), arg))));

        isVisible = false;
    }

    /// <summary>
    /// Runs the typed line and clears the field. Does nothing while the console is hidden.
    /// </summary>
    public void ProcessCommand()
    {
        if (!isVisible) return;

        // RemoveEmptyEntries drops repeated spaces: "SetTimeScale  2 x" gives three words, and
        // only the first two are used.
        string[] words = inputField.text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        inputField.text = string.Empty;
        if (words.Length == 0) return;

        UnityAction<string> command;
        if (!commands.TryGetValue(words[0], out command))
        {
            Debug.LogWarning("Console: unknown command " + words[0]);
            return;
        }

        Debug.Log("Console: " + string.Join(" ", words));
        try
        {
            command(words.Length > 1 ? words[1] : string.Empty);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Console: " + words[0] + " failed: " + e.Message);
        }
    }
}
