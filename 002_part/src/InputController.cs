/*
 * Reads keyboard, mouse and Rewired input once per frame in a coroutine, and turns it into camera
 * controller calls, UnityEvents for world-space interaction, and debug shortcuts that depend on
 * the build mode. Initialize must run first: it caches controllers and panels from the GameManager
 * and UIManager, then starts the loop. OnLevelLoaded must follow before any gameplay input is
 * handled, because it supplies the camera controller and recreates the world-space events. Each
 * frame updates an inactivity timer, runs the debug keys and the system keys, and then, once the
 * level's start zoom has finished, handles gameplay keys and mouse input. The mousePressed and
 * doubleMousePressed flags are set during interaction handling and exposed through read-only
 * properties.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Rewired;
using UnityEngine.EventSystems;


public class InputController : MonoBehaviour
{
    /// <summary>
    /// Set by a left press that raises an interact event, and cleared when either mouse button is
    /// released; drag events depend on it.
    /// </summary>
    private bool mousePressed;
    /// <summary>
    /// MouseInput resets this before it returns, so it reads true only inside the interact
    /// listeners that run for a double-click.
    /// </summary>
    private bool doubleMousePressed;

    private UIManager um;
    private SettingsController sc;
    private ConsoleController console;
    private CameraMovementController cc;

    private Player rewiredPlayer;

    private bool init;
    /// <summary>
    /// Set by OnLevelLoaded and not cleared by anything here; until then the loop handles only
    /// system and debug keys.
    /// </summary>
    private bool initForGameplay;
    private bool pauseMenuIsActive;

    private TutorialController tc;

    private BasePanelGroup hudGroup;
    private TitlePanel titlePanel;
    private SettingsPanel settingsPanel;
    private UI_DialoguePanel dialoguePanel;
    private LoadingPanel loadingPanel;
    private BasePanel playerActionPanel;

    /// <summary>
    /// When false, MouseInput raises no interact or release events, but camera movement, zoom and
    /// drag checks still run.
    /// </summary>
    public bool allowWorldSpaceInteraction = true;

    /// <summary>
    /// Scales only the zoom axis; pan and rotate axes are passed through unscaled.
    /// </summary>
    public float camSensitivity = 1;

    /// <summary>
    /// Lets MouseInput run while the pointer is over UI, which would otherwise block it.
    /// </summary>
    [HideInInspector]
    public bool overAllowedPanningUI;
    private Vector3 prevMousePosition;

    /// <summary>
    /// Seconds of unscaled time with no key held and no cursor movement; any activity sets it back
    /// to zero.
    /// </summary>
    private float inactivityCounter;
    private InterrogationController ic;

    /// <summary>
    /// Raised on any key-down frame; when nothing is assigned, the press is only logged.
    /// </summary>
    public UnityAction onAnyKeyPress;
    private UnityAction loadNextLevel;
    private UnityAction demoEnd;
    private UnityAction togglePause;

    /// <summary>
    /// Rewired action names looked up on the system player.
    /// </summary>
    public const string MOUSE_LEFT  = "MouseLeftClick";
    public const string MOUSE_RIGHT = "MouseRightClick";
    public const string MOUSE_X     = "MouseX";
    public const string MOUSE_Y     = "MouseY";

    public const string CAMERA_ZOOM   = "CameraZoom";
    public const string CAMERA_ROTATE = "Rotate";
    public const string CAMERA_PAN    = "Pan";

    public const string PAUSE_MENU    = "PauseMenu";
    public const string PAUSE_REPLAY  = "Pause";

    public const string CAMERA_PAN_X    = "PanHorizontal";
    public const string CAMERA_PAN_Y    = "PanVertical";
    public const string CAMERA_ROTATE_X = "RotateHorizontal";
    public const string CAMERA_ROTATE_Y = "RotateVertical";

    public const string CONFIRM_DIALOGUE = "ConfirmDialogue";

    public bool MousePressed
    {
        get
        {
            return mousePressed;
        }
    }

    public bool DoubleMousePressed
    {
        get
        {
            return doubleMousePressed;
        }
    }

    /// <summary>
    /// These fire whenever the pointer is horizontally on screen, whatever
    /// allowWorldSpaceInteraction or UI overlap say.
    /// </summary>
    public UnityEvent OnMouseButton;
    public UnityEvent OnMouseButtonDown;
    public UnityEvent OnMouseButtonUp;

    public UnityEvent OnWorldSpaceHover;
    public UnityEvent OnWorldSpaceDrag;
    public InteractEvent OnWorldSpaceInteract;
    public class InteractEvent : UnityEvent<InteractionType>
    { }
    public UnityEvent OnWorldSpaceRelease;

    /// <summary>
    /// Panels are looked up by group and name; the casts give null if a panel has another type,
    /// which is why dialoguePanel is null-checked before use. The coroutine is started last so the
    /// loop sees every reference and init already set.
    /// </summary>
    public void Initialize(GameManager gm, UIManager um)
    {
        this.console = gm.console;
        this.ic = gm.interrogationController;
        this.sc = gm.settingsController;
        this.um = um;
        this.tc = gm.tutorialController;
        rewiredPlayer = ReInput.players.SystemPlayer;

        hudGroup        = um.GetPanelGroup(PanelGroupType.HUD);
        dialoguePanel   = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        loadingPanel    = um.GetPanel(PanelGroupType.System, "loading") as LoadingPanel;
        titlePanel      = um.GetPanel(PanelGroupType.System, "title") as TitlePanel;
        settingsPanel   = um.GetPanel(PanelGroupType.System, "settings") as SettingsPanel;

        playerActionPanel = um.GetPanel(PanelGroupType.HUD, "playerAction");

        init = true;

        loadNextLevel = gm.LoadNextLevel;
        demoEnd = gm.OnDemoFinished;
        togglePause = gm.TogglePause;

        StartCoroutine(UpdateLoop());
    }

    /// <summary>
    /// Replaces all four world-space events with new instances, dropping listeners from the
    /// previous level, so subscribers must register after this call.
    /// </summary>
    public void OnLevelLoaded(CameraMovementController cc)
    {
        this.cc = cc;

        OnWorldSpaceHover   = new UnityEvent();
        OnWorldSpaceDrag    = new UnityEvent();
        OnWorldSpaceInteract = new InteractEvent();
        OnWorldSpaceRelease = new UnityEvent();

        initForGameplay = true;
    }

    public float GetInactivityDuration()
    {
        return inactivityCounter;
    }

    public void ResetInactivityDuration()
    {
        inactivityCounter = 0;
    }

    /// <summary>
    /// With includeMouseMovement, idle requires no key held and the cursor unchanged since
    /// prevMousePosition. For example, a move from (100,200) to (101,200) gives magnitude 1, so the
    /// method returns false.
    /// </summary>
    public bool IsIdle(bool includeMouseMovement = false)
    {
        if (includeMouseMovement)
        {
            if (!Input.anyKey)
            {
                return (Input.mousePosition - prevMousePosition).magnitude == 0;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return !Input.anyKey;
        }
    }

    IEnumerator UpdateLoop()
    {
        while(true)
        {
            // Yields before any work, so each pass runs once per frame, starting on the frame
            // after Initialize.
            yield return null;

            // prevMousePosition is stored only after this check, so IsIdle compares against last
            // frame's position. At 60 fps, one idle frame adds about 0.0167 s.
            inactivityCounter   = IsIdle(true) ? inactivityCounter + Time.unscaledDeltaTime : 0;
            prevMousePosition   = Input.mousePosition;

            switch(GameManager.BuildMode)
            {
                case BuildMode.DEMO:
                    if(GameManager.DemoType == DemoType.Technical)
                    {
                        UpdateDEMODebugOptions();
                    }
                break;

                case BuildMode.DEV:
                    UpdateDEVDebugOptions();
                break;

                default:
                break;
            }

            if (init)
            {
                // While the bug reporting view is shown, all system and gameplay input is ignored;
                // debug keys still run above.
                if (!BugReporting.Shown)
                {
                    ProcessSystemKeyboardInput();
                    if(initForGameplay)
                    {
                        //new level just loaded
                        if(!cc.LevelStartZoomHasCompleted()) //skip camera input for the duration of the start zoom
                        {
                            // Skips the rest of this frame's input and goes straight to the next
                            // yield.
                            continue;
                        }

                        ProcessGameplayKeyboardInput();
                        // Mouse input is withheld while the title or settings panel is visible;
                        // keyboard gameplay input is not.
                        if(titlePanel.IsVisible() == false && settingsPanel.IsVisible() == false)
                        {
                            ProcessGameplayMouseInput();
                        }

                    }
                }
            }
        }
    }

    void UpdateDEMODebugOptions()
    {
        // The else-if means a frame with both F2 and F3 pressed runs only the level load.
        if (Input.GetKeyDown(KeyCode.F2))
        {
            loadNextLevel();
        }
        else if(Input.GetKeyDown(KeyCode.F3))
        {
            demoEnd();
        }

        if(Input.GetKeyDown(KeyCode.BackQuote))
        {
            console.isVisible = !console.isVisible;
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            console.ProcessCommand();
        }
    }

    void UpdateDEVDebugOptions()
    {
        // All developer shortcuts are ignored in Editing mode; F2 reloads the scene at build index
        // 0.
        if(GameManager.Mode != GameMode.Editing)
        {
            if(Input.GetKeyDown(KeyCode.F2))
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            }

            if(Input.GetKeyDown(KeyCode.F3))
            {
                tc.ResetTutorials();
                um.EnableInteractions();
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                GameManager.PlayVoiceOvers = !GameManager.PlayVoiceOvers;
            }

            if(Input.GetKeyDown(KeyCode.F5))
            {
                sc.SetUHDResolution();
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                sc.Set1610Resolution();
            }


            if (Input.GetKeyDown(KeyCode.S) && dialoguePanel != null)
            {
                dialoguePanel.Skip();
            }

            if (Input.GetKeyDown(KeyCode.D) && dialoguePanel != null)
            {
                dialoguePanel.SkipIntermittently();
            }

            if(Input.GetKeyDown(KeyCode.BackQuote))
            {
                console.isVisible = !console.isVisible;
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                console.ProcessCommand();
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                ic.CheatAccuse();
            }

            if (Input.GetKeyDown(KeyCode.Slash))
            {
                ic.CheatConfession();
            }

            if(Input.GetKeyDown(KeyCode.N))
            {
                um.ShowEnding();
            }
        }
    }

    /// <summary>
    /// Only the horizontal position is bounds-checked. Pan and rotate start and stop are handled
    /// outside that check, so a pan released with the cursor off screen still stops.
    /// </summary>
    void ProcessGameplayMouseInput()
    {
        bool overUI = EventSystem.current.IsPointerOverGameObject();

        if (Input.mousePosition.x >= 0 && Input.mousePosition.x <= Screen.width)
        {
            GeneralMouseInput();

            if (GameManager.Mode == GameMode.Editing)
            {
                if (!overUI || overAllowedPanningUI)
                {
                    MouseInput();
                }
            }
            else
            {
                if (!overUI || overAllowedPanningUI)
                {
                    MouseInput();
                }

                //hover event
                if (rewiredPlayer.GetAxis2D(MOUSE_X, MOUSE_Y) != Vector2.zero)
                {
                    OnWorldSpaceHover.Invoke();
                }
            }

        }

        // Up is checked before Down, so when both occur in one frame only the stop call is made.
        if (rewiredPlayer.GetButtonUp(CAMERA_PAN))
        {
            cc.OnPanStopped();
        }
        else if (rewiredPlayer.GetButtonDown(CAMERA_PAN))
        {
            cc.OnPanStarted();
        }

        if (rewiredPlayer.GetButtonUp(CAMERA_ROTATE))
        {
            cc.OnRotateStopped();
        }
        else if (rewiredPlayer.GetButtonDown(CAMERA_ROTATE))
        {
            cc.OnRotateStarted();
        }
    }

    /// <summary>
    /// The double-click test comes first because the second press of a double-click is also a
    /// button-down. The else-if chain raises at most one interact or release event per frame. A
    /// right press does not set mousePressed, so right-button movement raises no drag.
    /// </summary>
    void MouseInput()
    {
        if (allowWorldSpaceInteraction)
        {
            //interact event
            if(rewiredPlayer.GetButtonDoublePressDown(MOUSE_LEFT))
            {
                doubleMousePressed = true;
                OnWorldSpaceInteract.Invoke(InteractionType.Primary);
                mousePressed = true;
            }
            else if (rewiredPlayer.GetButtonDown(MOUSE_LEFT))
            {
                OnWorldSpaceInteract.Invoke(InteractionType.Primary);
                mousePressed = true;
            }
            else if (rewiredPlayer.GetButtonDown(MOUSE_RIGHT))
            {
                OnWorldSpaceInteract.Invoke(InteractionType.Secondary);
            }
            else if (rewiredPlayer.GetButtonUp(MOUSE_LEFT) || rewiredPlayer.GetButtonUp(MOUSE_RIGHT))
            {
                OnWorldSpaceRelease.Invoke();
                mousePressed = false;
            }
        }
        doubleMousePressed = false;

        Vector2 mouseToMoveOffset = rewiredPlayer.GetAxis2D(MOUSE_X, MOUSE_Y);
        // Mouse movement goes to the camera every frame, including zero offsets.
        cc.OnMouseMoved(mouseToMoveOffset);

        float scrollAmount = rewiredPlayer.GetAxis(CAMERA_ZOOM) * camSensitivity;
        if (scrollAmount != 0)
        {
            // Any zoom hides the player action panel before the camera zooms.
            playerActionPanel.Hide();
            cc.OnMouseScrolled(scrollAmount);
        }

        //drag event
        if (mouseToMoveOffset != Vector2.zero && mousePressed)
        {
            OnWorldSpaceDrag.Invoke();
        }

    }



    /// <summary>
    /// These checks are independent. On the press frame, GetButton is also true, so
    /// OnMouseButtonDown and OnMouseButton both fire.
    /// </summary>
    void GeneralMouseInput()
    {
        if (rewiredPlayer.GetButtonDown(MOUSE_LEFT))
        {
            OnMouseButtonDown.Invoke();
        }

        if (rewiredPlayer.GetButton(MOUSE_LEFT))
        {
            
            OnMouseButton.Invoke();
        }

        if (rewiredPlayer.GetButtonUp(MOUSE_LEFT))
        {
            OnMouseButtonUp.Invoke();
        }
    }

    void ProcessSystemKeyboardInput()
    {
        if (Input.anyKeyDown)
        {
            if(onAnyKeyPress != null)
            {
                onAnyKeyPress();
            }
            else
            {
                Debug.Log("Nothing assigned to onAnyKeyPress");
            }
        }
    }

    /// <summary>
    /// Returns early while an input field is in use, so typed text does not trigger gameplay
    /// actions. Everything else applies only in Gameplay mode.
    /// </summary>
    void ProcessGameplayKeyboardInput()
    {
        if (UI_InputField.InUse) { return; }

        if(GameManager.Mode == GameMode.Gameplay)
        {
            // Toggling pause takes precedence; the testimony pause key is read only when the pause
            // menu key was not pressed and the game is unpaused.
            if (rewiredPlayer.GetButtonDown(PAUSE_MENU))
            {
                togglePause();
            }
            else if (rewiredPlayer.GetButtonDown(PAUSE_REPLAY) && dialoguePanel != null && GameManager.GamePaused == false)
            {
                dialoguePanel.ToggleTestimonyPause();
            }

            if (rewiredPlayer.GetButtonDown(CONFIRM_DIALOGUE) && !GameManager.GamePaused)
            {
                // An active tutorial dialogue slot takes the confirm press instead of the dialogue
                // panel.
                if(um.IsTutorialDialogueSlotActive == true)
                {
                    um.SimulateTutorialDialogueSlotClick();
                }
                else
                {
                    if(dialoguePanel != null)
                    {
                        dialoguePanel.OnDialogueSlotClicked();
                    }
                }
            }

            // Both axes are sent every frame, even when zero, so the camera receives a stop when
            // the keys are released.
            Vector2 panDirection = new Vector2(rewiredPlayer.GetAxis(CAMERA_PAN_X), rewiredPlayer.GetAxis(CAMERA_PAN_Y));
            cc.OnCameraKeyboardPan(panDirection);

            Vector2 rotateDirection = new Vector2(rewiredPlayer.GetAxis(CAMERA_ROTATE_X), rewiredPlayer.GetAxis(CAMERA_ROTATE_Y));
            cc.OnCameraKeyboardRotate(rotateDirection);
        }
    }

}
