/*
 * Runs the game's startup, level loading, saving and pause. Awake sets the cursor, the static
 * build and demo modes, the pause state and the JSON AOT types, then Initialize runs 0.1 s later
 * to find the scene's controllers, load or recreate the autosave and set up the controllers that
 * need no scene. LoadBaseScenes then loads the UI scenes; their callback initializes the
 * UI-dependent controllers and broadcasts OnLoadData. OnLevelSelected stores the level in the save
 * data and queues an event that waits for the loading panel and loads the scene; OnLevelLoaded
 * then wires every level-dependent controller to the UI manager found earlier. The shared state is
 * the serialized data object, which AutoSave writes back per level, plus the static pause, mode
 * and level-name properties.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Rewired;
using Newtonsoft.Json.Utilities;

/// <summary>
/// System makes SetPause return at once; Editing makes level loading initialize the recording
/// controller; Gameplay loads the level's save data, enables interactions and turns autosave on.
/// </summary>
public enum GameMode { System, Gameplay, Editing }
/// <summary>
/// DEMO switches the loading panel, loads a level straight after the base scenes, makes
/// LoadNextLevel always restart the first case, and enables the inactivity check and demo timer; QA
/// has no branch in this class.
/// </summary>
public enum BuildMode { DEV, DEMO, RELEASE, QA }
/// <summary>
/// Of these, only PORTFOLIO changes behaviour here, by turning off bug reports in Initialize.
/// </summary>
public enum DemoType { PORTFOLIO, ONLINE, CONVENTION, DEMO_1, Technical }

/// <summary>
/// Handles game loading, initialization and unloading at transitions
/// Current observations:
/// 1. Scriptable objects explode in memory when loading new scenes, even with deep copies
/// 2. Never pass OnLoadData references between scenes, always create copies in new scene for further processing of the data, because
/// in some instances there are loading order issues.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static bool AllowBugReports = true;  // Debug (Can be used to disable bug reporting)
    /// <summary>
    /// LoadNextLevel sets this back to false each time a demo build restarts its level.
    /// </summary>
    public static bool AllowDemoEnd = false; // On the demo, lets the game linger on the title screen without forcing a demo reset
    public static string Version = "0.4"; // Version for continuity purpoes in the future, similar to `ModelHandle.cs`
    public static bool PlayVoiceOvers = true;

    /// <summary>
    /// Copied into the static BuildMode in Awake; StartDemoTimer reads this field, the rest of the
    /// class reads the static.
    /// </summary>
    [SerializeField] private BuildMode buildMode;
    [SerializeField] private DemoType demoType = DemoType.ONLINE;
    /// <summary>
    /// When false, Awake deactivates the achievements controller's GameObject.
    /// </summary>
    [SerializeField] private bool steamBuild = true;
    /// <summary>
    /// In demo builds, when true, LoadNextLevel queues the trailer to play once the level has
    /// finished initializing.
    /// </summary>
    [SerializeField] private bool playTrailer = true;
    /// <summary>
    /// Seconds without input before Update restarts the demo level; zero or less turns the check
    /// off.
    /// </summary>
    public float inactivityDuration = 120;
    /// <summary>
    /// Compared against scaled Time.deltaTime sums, so time spent paused at timeScale 0 does not
    /// count.
    /// </summary>
    public float demoDuration = 600; // 10min, default;
    /// <summary>
    /// The single save slot holds both settings and level progress; every Save call in this class
    /// writes the whole data object to it.
    /// </summary>
    private string autoSaveName = "AutoSaveGame";
    /// <summary>
    /// Starts true so nothing is saved before a Gameplay level has finished initializing;
    /// OnLevelSelected sets it back to true for each load.
    /// </summary>
    private bool muteAutoSave = true;

    public PlayerController playerController { get; private set; }
    public ConsoleController console { get; private set; }

    /// <summary>
    /// The inspector values act as the fresh save, and their version is the current one that loaded
    /// saves are compared with.
    /// </summary>
    public SavedGameData data;
    /// <summary>
    /// Invoked once the base scenes have loaded, and again after LoadNextLevel unlocks a level;
    /// subscribers get the live data object, not a copy.
    /// </summary>
    public System.Action<SavedGameData> OnLoadData;
    public System.Action onLoadCredits;

    [HideInInspector] public RecordingController recordingController;
    [HideInInspector] public SceneController sceneController;
    [HideInInspector] public InputController inputController;
    [HideInInspector] public KnowledgeController knowledgeController;
    [HideInInspector] public DialogueController dialogueController;
    [HideInInspector] public LevelController levelController;
    [HideInInspector] public TimelineController timelineController;
    [HideInInspector] public ReplayController replayController;
    [HideInInspector] public InterrogationController interrogationController;
    [HideInInspector] public ExorcismController exorcismController;
    [HideInInspector] public MasterAudioController masterAudioController;
    [HideInInspector] public AudioController audioController;
    [HideInInspector] public TutorialController tutorialController;
    [HideInInspector] public SettingsController settingsController;
    [HideInInspector] public CursorController cursorController;
    [HideInInspector] public AchievementsController achievementsController;


    private SaveLoadManager saveLoadManager;
    private UIManager uiManager;
    private EventManager eventManager;
    private CameraMovementController cameraController;
    private AudioListenerController audioListenerController;
    private DebugController debugController;
    /// <summary>
    /// One-shot callback that OnLevelLoaded runs after initialization and then clears.
    /// </summary>
    private System.Action postLoadLevelAction;

    public static bool GamePaused { get; private set; }
    public static GameMode Mode { get; protected set; }
    public static BuildMode BuildMode { get; private set; }
    public static DemoType DemoType { get; private set; }
    /// <summary>
    /// Set by OnLevelSelected before loading starts, so it already holds the new name while the
    /// previous level is still being torn down.
    /// </summary>
    public static string CurrentLevelName { get; private set; }

    private void Awake()
    {
        // Registers the generic snapshot types and lists with Newtonsoft's AOT helper so they stay
        // available to JSON deserialization on AOT platforms; it runs before the first save load
        // in Initialize.
        EnforceAotTypes();

        // Some initialization
        cursorController = FindObjectOfType<CursorController>();
        cursorController.Hide();
        cursorController.SetToDefualt();
        BuildMode = buildMode;
        DemoType = demoType;
        ResetPauseState();
        achievementsController = FindObjectOfType<AchievementsController>();
        // Also kept as a field, since AutoSave and LoadLevelData use it even when the object is
        // inactive.
        achievementsController.gameObject.SetActive(steamBuild);

        // Transform changes are no longer pushed to physics before each query; they reach physics
        // at the simulation step or through an explicit Physics.SyncTransforms call.
        Physics.autoSyncTransforms = false;

        // Game manager initialization
        StartCoroutine(InitializeAfterDelay());
    }

    private void EnforceAotTypes()
    {
        // JSON type enforcement
        AotHelper.EnsureType<AnimatorRecorderTimeline.SnapshotElement>();
        AotHelper.EnsureList<AnimatorRecorderTimeline.SnapshotElement>();
        AotHelper.EnsureList<AnimatorRecorderTimeline.SnapshotParameter<bool>>();
        AotHelper.EnsureList<AnimatorRecorderTimeline.SnapshotParameter<int>>();
        AotHelper.EnsureList<AnimatorRecorderTimeline.SnapshotParameter<float>>();
        AotHelper.EnsureList<ActorFootprintRecorderTimeline.SnapshotElement>();
    }

    private IEnumerator InitializeAfterDelay()
    {
        // Scaled-time delay, so it would stall if timeScale were 0; ResetPauseState above sets it
        // to 1.
        yield return new WaitForSeconds(0.1f);

        Initialize();
    }

    /// <summary>
    /// Initialization logic that executes only once in the game's lifetime
    /// </summary>
    private void Initialize()
    {
        // While in System mode SetPause does nothing, which keeps the title screen from being
        // paused before a level is chosen.
        Mode = GameMode.System;

        // Assign References
        console = FindObjectOfType<ConsoleController>();
        playerController = FindObjectOfType<PlayerController>();
        inputController = FindObjectOfType<InputController>();
        sceneController = FindObjectOfType<SceneController>();
        masterAudioController = FindObjectOfType<MasterAudioController>();
        settingsController = FindObjectOfType<SettingsController>();
        cameraController = FindObjectOfType<CameraMovementController>();
        eventManager = FindObjectOfType<EventManager>();
        recordingController = FindObjectOfType<RecordingController>();
        replayController = FindObjectOfType<ReplayController>();
        dialogueController = FindObjectOfType<DialogueController>();
        knowledgeController = FindObjectOfType<KnowledgeController>();
        interrogationController = FindObjectOfType<InterrogationController>();
        exorcismController = FindObjectOfType<ExorcismController>();
        debugController = FindObjectOfType<DebugController>();
        tutorialController = FindObjectOfType<TutorialController>();

        // I2 loc initialization
        I2.Loc.LocalizationManager.AddSource(Resources.Load<I2.Loc.LanguageSourceAsset>("I2Languages").SourceData);

        // Build mode
        switch(BuildMode)
        {
            // Only the portfolio demo changes a setting here; the other cases have no effect.
            case BuildMode.DEMO:
                switch(DemoType)
                {
                    case DemoType.PORTFOLIO: AllowBugReports = false; break;
                    case DemoType.ONLINE: break;
                }
                break;
            case BuildMode.DEV: break;
            case BuildMode.RELEASE: break;
        }

        // Load Save Data
        saveLoadManager = new SaveLoadManager();        
        // Three outcomes, each ending with data usable: a current save replaces data, while an
        // outdated, unreadable or missing save is replaced on disk by the inspector data with
        // default settings.
        if (saveLoadManager.Exists(autoSaveName))
        {
            try
            {
                SavedGameData loadedData = saveLoadManager.Load(autoSaveName);
                // Update with version update, if outdated.
                if (loadedData.version < data.version)
                {
                    // A save whose version is lower than the inspector data's is thrown away
                    // entirely, progress included; only default settings are added before data
                    // overwrites the file.
                    data.settings = settingsController.LoadDefaultSettings();
                    saveLoadManager.Save(autoSaveName, data);
                }
                else data = loadedData;
            }
            catch (System.Exception) // File clearly corrupted
            {
                // Any exception from Load, not just parse errors, is handled the same way as an
                // outdated save.
                data.settings = settingsController.LoadDefaultSettings();
                saveLoadManager.Save(autoSaveName, data);
            }
        }
        else
        {
            // First run: the slot is created at once so later Exists checks succeed.
            data.settings = settingsController.LoadDefaultSettings();
            saveLoadManager.Save(autoSaveName, data);

        }

        // Initialize level-independent controllers that don't require loading a new scene
        eventManager.Initialize(this);
        // The settings controller reports back through these callbacks; SaveSettings writes the
        // whole save slot, not only settings.
        settingsController.Initialize(this, OnLanguageChange, OnQualityChange, SaveSettings, LoadSettings);
        sceneController.Initialize();
    }

    public void LoadBaseScenes()
    {
        // Public entry point; the base scenes load after a further 0.2 s of scaled time.
        StartCoroutine(LoadBaseScenesAfterDelay());
    }

    private IEnumerator LoadBaseScenesAfterDelay()
    {
        yield return new WaitForSeconds(0.2f);

        // OnBaseScenesLoaded runs once the scenes are in, and it is the first place uiManager is
        // assigned.
        sceneController.LoadBaseScenes(OnBaseScenesLoaded);
    }

    /// <summary>
    /// Initialization logic that executes on base scene loading, meant for controllers that depend on the loaded UI canvas
    /// Gets restored if we return from the title screen without restarting the game
    /// </summary>
    private void InitializeUIDependentControllers()
    {
        // The cursor was hidden in Awake; it is shown once the UI exists.
        cursorController.Show();

        // Find references
        uiManager = FindObjectOfType<UIManager>();

        // Initialize UI-dependent controllers
        uiManager.Initialize(this, eventManager);
        settingsController.AssignReferences(uiManager);
        inputController.Initialize(this, uiManager);
        knowledgeController.Initialize(this, uiManager);
        achievementsController.Initialize(this);
        console.Initialize(this, uiManager);

        // Runs before the panel references below are assigned, so anything LoadNextLevel reaches
        // synchronously still sees those fields from before this call.
        if (BuildMode == BuildMode.DEMO) LoadNextLevel(); // Loads the level automatically

        hudGroup = uiManager.GetPanelGroup(PanelGroupType.HUD);
        titlePanel = uiManager.GetPanel(PanelGroupType.System, "title") as TitlePanel;
        // Demo builds use the "demoLevelLoading" panel; every other build mode uses "levelLoading".
        loadingPanel = BuildMode == BuildMode.DEMO ? uiManager.GetPanel(PanelGroupType.System, "demoLevelLoading") as LoadingPanel : uiManager.GetPanel(PanelGroupType.System, "levelLoading") as LoadingPanel;
        settingsPanel = uiManager.GetPanel(PanelGroupType.System, "settings") as SettingsPanel;
        creditsPanel = uiManager.GetPanel(PanelGroupType.System, "credits") as CreditsPanel;
        dialoguePanel = uiManager.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;

        // Has no effect while Mode is still System; in demo builds LoadNextLevel above has already
        // set Gameplay.
        SetPause(false);
    }

    /// <summary>
    /// Initialization logic that executes on level loading
    /// </summary>
    private void InitializeLevelDependentControllers()
    {
        // Find references
        GameObject levelControllerObject = GameObject.FindGameObjectWithTag("LevelController");
        // A missing tagged object is only logged; the initialization below still runs with
        // whatever reference the field held before.
        if (levelControllerObject == null) Debug.LogError("GameManager: Level load error! Level Controller is missing!");
        else this.levelController = levelControllerObject.GetComponent<LevelController>();
        GameObject timelineControllerObject = GameObject.FindGameObjectWithTag("TimelineController");
        if (timelineControllerObject == null) Debug.LogError("GameManager: Level load error! Timeline Controller is missing!");
        else this.timelineController = timelineControllerObject.GetComponent<TimelineController>();
        GameObject audioControllerObject = GameObject.FindGameObjectWithTag("AudioController");
        if (audioControllerObject  == null) Debug.LogError("GameManager: Level load error! Audio Controller is missing!");
        else this.audioController = audioControllerObject.GetComponent<AudioController>();

        // Initialize Controllers
        this.levelController.Initialize(this, inputController, uiManager, recordingController, audioListenerController, knowledgeController, this.audioController);
        // The audio controller is initialized before LevelStartInitialization, which receives it
        // as an argument.
        this.timelineController.Initialize(uiManager, this.levelController, recordingController);
        this.audioController.Initialize(this);
        this.levelController.LevelStartInitialization(this.audioController);
        this.levelController.GetCamera().enabled = true;
        // The camera movement controller is replaced by the one on this level's camera; the input,
        // player and debug controllers below are given this new one.
        cameraController = this.levelController.GetCamera().GetComponent<CameraMovementController>();
        cameraController.Initialize(this.levelController, uiManager, inputController);
        inputController.OnLevelLoaded(cameraController);
        playerController.AssignPlayerActor(this.levelController.GetPlayer());
        playerController.Initialize(this, uiManager, inputController, cameraController);
        dialogueController.Initialize(this, uiManager, this.levelController);
        interrogationController.Initialize(this, uiManager);
        exorcismController.Initialize(this, uiManager);
        replayController.Initialize(this, uiManager);
        uiManager.AssignLevelDependentReferences();
        knowledgeController.AssignLevelData(this.levelController);

        // Level global logic
        this.uiManager.OnLevelLoaded();
        // Recording only starts in Editing mode; in other modes the timeline is forced to Inactive
        // with zero values.
        if (Mode == GameMode.Editing) this.recordingController.Initialize(uiManager, this.levelController, this.timelineController);
        else this.timelineController.OnTimelineStateChanged(TimelineState.Inactive, 0, 0);

        // Debug controller
        debugController.Initialize(this, uiManager, cameraController);
        // Runs after every controller has its level references, since
        // ExorcismController.ReInitialize reactivates panels found in its Initialize call above.
        ReInitializeComponents();

        // Level start logic - Called after all initialization is done
        if (!string.IsNullOrEmpty(this.levelController.ld.startDescription))
        {
            MessagePanel messagePanel = uiManager.GetPanel(PanelGroupType.HUD, "message") as MessagePanel;
            if(messagePanel)
            {
                // The message panel uses the level's start title and description with a single
                // confirm button that has no callback.
                messagePanel.ShowPanel(this.levelController.ld.startTitle, this.levelController.ld.startDescription, Tuple<string, UnityAction>.Create("Confirm", null));
            }
        }

        if (Mode == GameMode.Gameplay)
        {
            // The ending level has no save data, so loading its data is skipped while the rest of
            // the Gameplay setup still runs.
            if (sceneController.GetCurrentLevel() != "Cathedral Case Ending")  // The ending scene has no level data to load
                LoadLevelData();
            replayController.HideReplay(); // Ensures replay is hidden, even if the recording controller doesn't start recording
            uiManager.EnableInteractions();
            // The tutorial is set up and started only in the first case, and it reads its state
            // from the continue level's save entry.
            if (sceneController.GetCurrentLevel() == "Two Brothers Case")
            {
                tutorialController.Initialize(this, uiManager);
                tutorialController.Activate(TutorialModule.LevelStart, "");
                tutorialController.OnLoadData(data.GetLevel(data.continueLevelId));
            }
            // Autosave turns on only here, so Editing and System loads leave it off.
            muteAutoSave = false;
        }

        cursorController.Show();
        SetPause(false);
    }

    /// <summary>
    /// Initialization logic that executes only on both on standard level loading and on the title screen
    /// </summary>
    public void ReInitializeComponents()
    {
        exorcismController.ReInitialize();
        interrogationController.ReInitialize();
        replayController.ReInitialize();
        uiManager.Reinitilize();
    }

    /// <summary>
    /// Called when we exit the introduction sequence of the level
    /// </summary>
    public void TriggerLevelStartEvents()
    {
        Debug.Log("Triggering level start events");
        // Stopping the pending routine means calls made less than 4 s apart trigger the level
        // start events once, from the last call.
        if (triggerLevelStartEventsAfterDelayRoutine != null) StopCoroutine(triggerLevelStartEventsAfterDelayRoutine);
        triggerLevelStartEventsAfterDelayRoutine = StartCoroutine(TriggerLevelStartEventsAfterDelay());
    }

    private Coroutine triggerLevelStartEventsAfterDelayRoutine; // To Prevent overlapping

    private IEnumerator TriggerLevelStartEventsAfterDelay()
    {
        audioController.TriggerIntroSnapshot();
        Debug.Log("Starting delay before level intro");
        // Realtime wait, so the delay runs out even while the game is paused.
        yield return new WaitForSecondsRealtime(4); // Increased by 2s, as way to buffer snapshot transition
        // Start events get the save entry of the continue level, which OnLevelSelected set when
        // the level was chosen.
        levelController.TriggerLevelStartEvents(data.GetLevel(data.continueLevelId));
        triggerLevelStartEventsAfterDelayRoutine = null;
    }

    #region Base Scenes
    private TitlePanel titlePanel;
    private BasePanelGroup hudGroup;
    private LoadingPanel loadingPanel;
    private SettingsPanel settingsPanel;
    private CreditsPanel creditsPanel;

    private UI_DialoguePanel dialoguePanel;

    private void OnBaseScenesLoaded()
    {
        // UI controllers must be initialized before OnLoadData is broadcast, since its subscribers
        // may touch the UI.
        InitializeUIDependentControllers();
        uiManager.OnGameLoaded();
        audioListenerController = FindObjectOfType<AudioListenerController>();
        OnLoadData(data);
    }

    private void LoadLevelData()
    {
        // Level data is always taken from the continue level, not from the scene name.
        SavedGameData.Level levelData = data.GetLevel(data.continueLevelId);
        levelController.OnLoadData(levelData, data.settings);
        knowledgeController.OnLoadData(levelData);
        interrogationController.OnLoadData(levelData);
        // Runs after the knowledge and interrogation data have loaded, because schedules and actor
        // positions depend on that restored state.
        levelController.OnLoadDataAfterScheduleDataUpdated(levelData); // Centered on updating schedules, moving actors, and updating manual description indicators
        replayController.OnLoadData();
        achievementsController.OnLoadData(data.achievements);
    }

    public void AutoSave()
    {
        // The ending level never writes to the save slot.
        if (sceneController.GetCurrentLevel() == "Cathedral Case Ending") return; // Final save is restricted from using onSaveData.
        if (muteAutoSave) return;
        // No autosave while any tutorial module is active, so a half-finished tutorial state is
        // not stored.
        if (tutorialController.AnyModuleActive) return;
        // Update level data with new changes
        for (int i = 0; i < data.levels.Length; i++)
        {
            // Linear search by id; only the matching entry is updated, and each OnSaveData returns
            // the entry passed on to the next controller. If no entry matches, only achievements
            // are saved.
            if (data.continueLevelId == data.levels[i].id) // Found the level we're in
            {
                data.levels[i] = levelController.OnSaveData(data.levels[i]);
                data.levels[i] = knowledgeController.OnSaveData(data.levels[i]);
                data.levels[i] = interrogationController.OnSaveData(data.levels[i]);
                data.levels[i] = tutorialController.OnSaveData(data.levels[i]);
                break;
            }
        }
        // The array is rebuilt with the exact count, so achievements removed from the controller's
        // collection are also dropped from the save.
        data.achievements = new string[achievementsController.UnlockedAchievements.Count];
        achievementsController.UnlockedAchievements.CopyTo(data.achievements);
        saveLoadManager.Save(autoSaveName, data);
        uiManager.OnAutoSave();
    }

    /// <summary>
    /// OnSave called by settingsController
    /// </summary>
    /// <param name="settings"></param>
    private void SaveSettings(SavedGameData.Settings settings)
    {
        // The settings controller's object replaces the stored one, and the whole slot, progress
        // included, is rewritten.
        data.settings = settings;
        saveLoadManager.Save(autoSaveName, data);
    }

    private void LoadSettings()
    {
        settingsController.OnLoadSettings(data.settings);
    }

    private void OnLanguageChange()
    {
        knowledgeController.OnLanguageChange();
        dialogueController.OnLanguageChange();
        exorcismController.OnLanguageChange();
        playerController.OnLanguageChange();
        tutorialController.OnLanguageChange();
        if(loadingPanel) loadingPanel.OnLanguageChange();
    }

    private void OnQualityChange()
    {
        if(levelController) levelController.OnQualityChange();
    }

    #endregion

    public void LoadNextLevel()
    {
        if(BuildMode == BuildMode.DEMO)
        {
            // Set before loading so OnLevelLoaded plays the trailer after the level has
            // initialized.
            if(playTrailer) postLoadLevelAction = uiManager.PlayTrailer;
            // Demo builds always restart the first case as a new game, whatever level is current.
            OnLevelSelected("Two Brothers Case", GameMode.Gameplay, true, true);
            AllowDemoEnd = false;
            return;
        }

        // Loads next mystery
        switch(sceneController.GetCurrentLevel())
        {
            case "Two Brothers Case":
                // Unlocking and broadcasting OnLoadData before selecting the next level lets
                // listeners see the unlock before loading begins.
                data.UnlockLevel("Gluttony Case"); // Unlock next unlock on the safety of main menu
                OnLoadData(data);
                OnLevelSelected("Gluttony Case", GameMode.Gameplay, true, true);
                break;
            case "Gluttony Case":
                data.UnlockLevel("Cathedral Case"); // Unlock next unlock on the safety of main menu
                OnLoadData(data);
                OnLevelSelected("Cathedral Case", GameMode.Gameplay, true, true);
                break;
            case "Cathedral Case":
                // Ending Scene - Doesn't save.
                OnLevelSelected("Cathedral Case Ending", GameMode.Gameplay, false, false);
                break;
            case "Cathedral Case Ending":
                // From the ending level, LoadNextLevel grants the final achievement and opens the
                // credits instead of loading a scene.
                achievementsController.UnlockAchievement("Age_of_Truth");
                onLoadCredits();
                break;
            default:
                // Assume we returned to main menu from a LevelSelect
                sceneController.UnloadCurrentLevel();
                break;
        }
    }

    public void OnLevelSelected(string levelName, GameMode mode, bool newGame, bool setContinueLevel)
    {
        // Set before the scene loads, so the exorcism controller's ending check reads the level
        // being entered.
        CurrentLevelName = levelName;

        // Wrap level
        muteAutoSave = true;
        // The mode is set here but applied only when InitializeLevelDependentControllers runs
        // after the scene has loaded.
        Mode = mode;
        if (setContinueLevel) data.continueLevelId = levelName;
        if (newGame)
        {
            // The level's saved progress is reset and written to disk before loading, so a new
            // game cannot fall back to older progress.
            data.ResetLevel(levelName);
            saveLoadManager.Save(autoSaveName, data);
        }

        // Enter loading state
        uiManager.TriggerIntroOutroSnapshot();
        // The load starts through the event manager, appended after events already queued.
        eventManager.AddImmediateEvent("startLevelLoad", () => OnLevelLoadStarted(levelName), EventInsertionType.Last);
    }

    public void OnLevelLoadStarted(string levelName)
    {
        if(tutorialController) tutorialController.ResetTutorials();
        uiManager.OnLoadingStarted(levelName);

        // A second load request cancels the previous wait, so only the newest level name is
        // loaded.
        if (onLevelLoadStartedRoutine != null) StopCoroutine(onLevelLoadStartedRoutine);
        onLevelLoadStartedRoutine = StartCoroutine(_OnLevelLoadStarted(levelName));
    }

    private Coroutine onLevelLoadStartedRoutine; // To Prevent overlapping

    private IEnumerator _OnLevelLoadStarted(string levelName)
    {
        // Waits until the loading panel is on screen, then keeps it up for 2 realtime seconds even
        // if loading is faster.
        yield return new WaitUntil(() => uiManager.loadingPanelIsVisible());
        cursorController.Hide();
        yield return new WaitForSecondsRealtime(2); // Artificial loading time to not flash the loading screen
        // OnLevelLoaded is the scene controller's completion callback and runs the level
        // initialization.
        sceneController.LoadScene(levelName, OnLevelLoaded);
        onLevelLoadStartedRoutine = null;
    }

    public void OnLevelLoaded()
    {
        InitializeLevelDependentControllers();
        if (postLoadLevelAction != null)
        {
            // Cleared after running, so the trailer plays after one load only.
            postLoadLevelAction();
            postLoadLevelAction = null;
        }
    }

    public void TogglePause()
    {
        SetPause(!GamePaused);
    }

    public void SetPause(bool newPauseState)
    {
        // Guards run in order: System mode, a visible loading, settings or credits panel, and then
        // the tutorial lock; any of them leaves GamePaused unchanged.
        if (Mode == GameMode.System) return;

        if (loadingPanel != null && loadingPanel.IsVisible()) return;
        // Escape should close an open settings panel first instead of toggling pause.
        if (settingsPanel != null && settingsPanel.IsVisible()) return; // Escape is read to close menu first
        if (creditsPanel != null && creditsPanel.IsVisible()) return;

        if (!tutorialController.AllowPauseMenuAccess) return; // Early Exit

        GamePaused = newPauseState;
        UpdatePauseState();
    }
    
    private void UpdatePauseState()
    {
        // With timeScale 0, scaled waits such as WaitForSeconds and the demo timer stop, while the
        // realtime waits in this class keep running.
        Time.timeScale = GamePaused ? 0 : 1;
        if (GamePaused)
        {
            titlePanel.Show();
            hudGroup.Hide();
            AudioController.PauseVO();
        }
        else
        {
            titlePanel.Hide();
            hudGroup.Show();
            AudioController.UnpauseVO();
        }

        // Interrogation specific behaviour
        if (interrogationController.TestimonyActive && interrogationController.AccusationMode != AccusationMode.Finished)
            if (GamePaused)
                interrogationController.InterruptTestimony(null);      
    }

    private void ResetPauseState()
    {
        GamePaused = false;
        // Restores timeScale as well, since a pause left over from an earlier state would
        // otherwise freeze scaled time.
        Time.timeScale = 1;
    }

    public void OnDemoFinished()
    {
        UI_DemoEndPanel demoEndPanel = uiManager.GetPanel(PanelGroupType.System, "demoend") as UI_DemoEndPanel;
        demoEndPanel.Show();
    }

    private void Update()
    {
        // Only demo builds with a positive inactivity limit, and only after the UI and input
        // controllers exist.
        if(BuildMode == BuildMode.DEMO && inactivityDuration > 0 && uiManager != null && inputController != null)
        {
            // With the default 120, once input has been idle for over 120 s the first case
            // restarts unless the trailer is playing; the counter resets either way, so this fires
            // at most once per idle period.
            if (inputController.GetInactivityDuration() > inactivityDuration)
            {
                if (!uiManager.AlreadyPlayingTrailer())
                    LoadNextLevel();

                inputController.ResetInactivityDuration();
            }

            // Any input stops a playing trailer.
            if(!inputController.IsIdle())
            {
                uiManager.StopTrailer();
            }
        }
    }

    public void StartDemoTimer()
    {
        if (buildMode == BuildMode.DEMO)
        {
            // A running timer is stopped before the duration check, so calling this with zero or
            // less also cancels an existing timer.
            if (endDemoAfterDelay != null) StopCoroutine(endDemoAfterDelay);
            if (demoDuration <= 0) return; // Early Exit
            endDemoAfterDelay = StartCoroutine(EndDemoAfterDelay());
        }
    }

    private Coroutine endDemoAfterDelay;
    private float endDemoTimer;

    private IEnumerator EndDemoAfterDelay()
    {
        endDemoTimer = 0;

        // With the default 600 the loop adds each frame's scaled delta until 600 s of unpaused
        // play have passed.
        while(endDemoTimer < demoDuration)
        {
            endDemoTimer += Time.deltaTime;
            yield return null;
        }

        while (!uiManager.IsReadyForDemoEnd) yield return null;

        // After the UI reports it is ready, the demo end panel appears after 2 more realtime
        // seconds.
        yield return new WaitForSecondsRealtime(2);

        OnDemoFinished();
    }
}
