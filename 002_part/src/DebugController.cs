using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using cakeslice;
using Sirenix.OdinInspector;

/// <summary>
/// Handles controlling different aspects of the game, mainly for debugging purposes.
/// </summary>
public class DebugController : MonoBehaviour {

    // Toggle the visibility of the UI
    public KeyCode Toggle_UI = KeyCode.U;

    // Toggle the visibility of the cursor.
    public KeyCode Toggle_Cursor = KeyCode.M;

    // Toggle the visibility of the player character.
    public KeyCode Toggle_Player = KeyCode.P;

    // Toggle the visibility of the outlines used for clickable objects.
    public KeyCode Toggle_Outlines = KeyCode.O;

    // Toggle the current camera mode.
    public KeyCode Toggle_CamMode = KeyCode.C;

    // Toggle the visiblity of the evidence particle effects.
    public KeyCode Toggle_EvidenceVFX = KeyCode.K;

    // Toggle the visibility of the LOS gameobject and computations for all actors.
    public KeyCode Toggle_LOS = KeyCode.L;

    // Toggle the Roof controller.
    public KeyCode Toggle_RoofController = KeyCode.F;

    // Playback
    public KeyCode Testimony_Forward = KeyCode.Y;

    // Playback
    public KeyCode Testimony_Reverse = KeyCode.R;

    // Field of view control, speed.
    public float fieldOfViewChangeSpeed = 10.0f;

    // Field of view control, increase
    public KeyCode FieldOfView_Increase = KeyCode.Period;

    // Field of view control, decrease
    public KeyCode FieldOfView_Decrease = KeyCode.Comma;

    // Free Cam Control, speed
    public float freeCamDirChangeSpeed = 10.0f;

    // Free Cam Control, with left shift held down speed
    public float freeCamRotChangeSpeed = 10.0f;

    // Free Cam Control, increase
    public KeyCode FreeCam_Speed_Increase = KeyCode.X;

    // Free Cam Control, decrease
    public KeyCode FreeCam_Speed_Decrease = KeyCode.Z;

    private bool evidenceVFXVisible = true;

    private bool losEnabled = true;

    // Reference to the UI Canvas.
    private Canvas ui;

    // Reference to the World Space UI Canvas
    private Canvas uiWorldSpace;

    // Reference to the Outline Effect component.
    private OutlineEffect oe;

    // Reference to the PlayerController.
    private PlayerController pc;

    // Reference CameraMovementController.
    private CameraMovementController cmc;

    // Reference to the LevelController.
    private LevelController lc;

    // Reference to the TimelineController.
    private TimelineController tc;

    // Camera.
    private Camera cam;

    // Free Cam Direction Text
    private Text freeCamDirText;

    // Free Cam Rotation Text
    private Text freeCamRotText;

    // Roof Controllers
    private RoofController[] roofControllers;

    /// <summary>
    /// All setup that is dependant on other GameObjects loading should happen here.
    /// </summary>
    public void Initialize(GameManager gm, UIManager um, CameraMovementController cmc) {
        // If this debug controller shouldn't be enabled, then turn off.
        if(GameManager.Mode == GameMode.Editing) {
            // Disabling stops Update, but the references below are still gathered so other callers
            // can use them.
            this.enabled = false;
        }

        lc = gm.levelController;
        pc = gm.playerController;
        tc = gm.timelineController;
        this.cmc = cmc;

        cam = cmc.GetComponent<Camera>();
        oe = cmc.GetComponent<OutlineEffect>();
        ui = um.GetComponent<Canvas>();
        GameObject uiWorldSpaceObj = GameObject.FindGameObjectWithTag("WorldSpaceCanvas");
        if(uiWorldSpaceObj) {
            uiWorldSpace = uiWorldSpaceObj.GetComponent<Canvas>();
        }

        // These tags must exist in the scene; if either object is missing this line throws during
        // Initialize.
        freeCamDirText = GameObject.FindGameObjectWithTag("Free Cam Dir").GetComponent<Text>();
        freeCamRotText = GameObject.FindGameObjectWithTag("Free Cam Rot").GetComponent<Text>();

        // Collected once here, so roof controllers created later are not toggled.
        roofControllers = FindObjectsOfType<RoofController>();
    }

    /// <summary>
    /// Update loop for handling key presses and toggle the appropriate
    /// debug settings.
    /// </summary>
    private void Update() {
        if(GameManager.BuildMode == BuildMode.QA) {
            // Holding left shift makes the speed keys change rotation speed instead of movement
            // speed.
            if(Input.GetKey(KeyCode.LeftShift)) {
                if(Input.GetKey(FreeCam_Speed_Increase)) {
                    if(cmc) {
                        cmc.debugRotSpeed += Time.deltaTime * freeCamRotChangeSpeed;
                    }
                }
                if(Input.GetKey(FreeCam_Speed_Decrease)) {
                    if(cmc) {
                        cmc.debugRotSpeed -= Time.deltaTime * freeCamRotChangeSpeed;
                        // Clamped at zero so holding decrease never makes the rotation speed
                        // negative; there is no upper bound.
                        cmc.debugRotSpeed = Mathf.Clamp(cmc.debugRotSpeed, 0, float.PositiveInfinity);
                    }
                }
            } else {
                if(Input.GetKey(FreeCam_Speed_Increase)) {
                    if(cmc) {
                        cmc.debugDirSpeed += Time.deltaTime * freeCamDirChangeSpeed;
                    }
                }
                if(Input.GetKey(FreeCam_Speed_Decrease)) {
                    if(cmc) {
                        cmc.debugDirSpeed -= Time.deltaTime * freeCamDirChangeSpeed;
                        // Clamped at zero so holding decrease never makes the movement speed
                        // negative; increase has no upper bound.
                        cmc.debugDirSpeed = Mathf.Clamp(cmc.debugDirSpeed, 0, float.PositiveInfinity);
                    }
                }
            }

            // Free Cam Dir Text Toggle
            if(cmc && cmc.mode == CameraMode.Debug) {
                // Runs every frame in debug camera mode so the labels follow the speed changes
                // above.
                freeCamDirText.enabled = freeCamRotText.enabled = true;

                freeCamDirText.text = "Free Cam Dir : " + cmc.debugDirSpeed;
                freeCamRotText.text = "Free Cam Rot : " + cmc.debugRotSpeed;
            } else {
                // Both labels are checked because Initialize may not have run before the first
                // Update.
                if(freeCamDirText && freeCamRotText) {
                    freeCamDirText.enabled = freeCamRotText.enabled = false;
                }
            }

            if(Input.GetKeyDown(Toggle_UI)) {
                if(ui) {
                    ui.enabled = !ui.enabled;
                }

                if(uiWorldSpace) {
                    // The world space canvas is optional, since Initialize only looks it up by tag
                    // when one is present.
                    uiWorldSpace.enabled = !uiWorldSpace.enabled;
                }
            }

            if(Input.GetKeyDown(Toggle_Cursor)) {
                Cursor.visible = !Cursor.visible;
            }

            if(Input.GetKeyDown(Toggle_Player)) {
                if(pc) {
                    // Toggling the actor's GameObject also stops its scripts while hidden.
                    pc.playerActor.gameObject.SetActive(!pc.playerActor.gameObject.activeSelf);
                }
            }

            if(Input.GetKeyDown(Toggle_Outlines)) {
                if(oe) {
                    oe.enabled = !oe.enabled;
                }
            }

            if(Input.GetKeyDown(Toggle_CamMode)) {
                if(cmc) {
                    cmc.ToggleCamMode();
                }
            }

            if(Input.GetKeyDown(Toggle_EvidenceVFX)) {
                if(lc) {
                    // The flag flips locally and is pushed to every evidence item, so items that
                    // get out of step are all reset to the same state.
                    evidenceVFXVisible = !evidenceVFXVisible;

                    List<EvidenceController> evidence = lc.GetEvidence();

                    for(int e = 0; e < evidence.Count; e++) {
                        evidence[e].SetParticleObjectVisiblity(evidenceVFXVisible);
                    }
                }
            }

            if(Input.GetKeyDown(Toggle_LOS)) {
                if(lc) {
                    // One shared flag for all actors; actors added later keep whatever state they
                    // were created with.
                    losEnabled = !losEnabled;

                    BaseActor[] actors = lc.GetActors().ToArray();
                    for(int a = 0; a < actors.Length; a++) {
                        // Second argument is true only for actors that have a schedule controller
                        // marked as primary.
                        actors[a].SetLOSFunction(losEnabled, actors[a].scheduleController != null && actors[a].scheduleController.isPrimarySchedule);
                    }
                }
            }

            if(Input.GetKeyDown(Toggle_RoofController)) {
                if(roofControllers != null && roofControllers.Length > 0) {
                    for(int r = 0; r < roofControllers.Length; r++) {
                        // Toggles each roof on its own state between fade and instant, so roofs
                        // that differ stay opposite.
                        roofControllers[r].Fade(roofControllers[r].fadeType == FadeType.Fade ? FadeType.Instant : FadeType.Fade);
                    }
                }
            }

            // Playback, play reverse.
            if(Input.GetKeyDown(Testimony_Reverse)) {
                if(tc) {
                    // Abs then negate keeps the current speed and only flips direction; pressing
                    // reverse twice stays reversed.
                    tc.SetTimeScale(-Mathf.Abs(tc.GetTimeScale()));
                }
            }

            // Playback, play forward.
            if(Input.GetKeyDown(Testimony_Forward)) {
                if(tc) {
                    tc.SetTimeScale(Mathf.Abs(tc.GetTimeScale()));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha1)) {
                if(tc) {
                    // Sign keeps the current direction, so digits 1 to 9 set speed n/3: key 1
                    // gives 1/3, key 3 gives 1.0, key 9 gives 3.0. A time scale of zero yields
                    // sign zero, so digit keys cannot restart a stopped timeline.
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 1.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha2)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 2.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha3)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 3.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha4)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 4.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha5)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 5.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha6)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 6.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha7)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 7.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha8)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 8.0f * 3 / 9.0f));
                }
            }

            // Playback, set speed.
            if(Input.GetKeyDown(KeyCode.Alpha9)) {
                if(tc) {
                    tc.SetTimeScale((Mathf.Sign(tc.GetTimeScale()) * 9.0f * 3 / 9.0f));
                }
            }

            // Field of View Controls
            if(Input.GetKey(FieldOfView_Increase)) {
                if(cam) {
                    // No bounds are applied, so holding either key can push the field of view
                    // outside its usual range.
                    cam.fieldOfView += fieldOfViewChangeSpeed * Time.deltaTime;
                }
            }
            if(Input.GetKey(FieldOfView_Decrease)) {
                if(cam) {
                    cam.fieldOfView -= fieldOfViewChangeSpeed * Time.deltaTime;
                }
            }
        }
    }
}
