/*
 * Base behaviour for characters that walk a NavMesh. Initialize gathers the agent, animator,
 * schedule, line-of-sight and sub-controllers, and wires schedule callbacks into UI panels and
 * knowledge tracking. Until Initialize sets init, Update does nothing. After that, each frame
 * turns the agent's desired velocity into locomotion speed, a relative heading and a facing
 * rotation, runs the arrival check and lowers agent speed while turning. OnForceStop and
 * OnForceResume store and restore the agent's destination and velocity, so timeline pauses can
 * freeze and then continue movement. Further members handle highlighting, room triggers,
 * waypoints, invisibility and portrait lookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using cakeslice;
using Rewired;

public class BaseActor : MonoBehaviour, IHighlightable
{
    protected bool init;
    [SerializeField] protected KnowledgeDataContainer actorKnowledgeDataContainer;

    /// <summary>
    /// The agent speed UpdateTurn uses when the actor isn't turning sharply; it is set through
    /// SetMoveSpeed.
    /// </summary>
    [HideInInspector] private float moveSpeed = 2.0f;
    public LocalTimeline time;

    public bool isVictim;

    public WaypointController waypointController;
    protected DialogueController dc;
    public SkinnedMeshRenderer renderer;
    [SerializeField]public LOSController losController;
    protected Outline[] outlines;

    /// <summary>
    /// The number of degrees per second the actor may rotate toward its look target, before scaling
    /// by turnSpeed.
    /// </summary>
    [Range(0.0f, 360.0f)]
    public float turnAngle = 150.0f;
    /// <summary>
    /// A multiplier on turnAngle; a value of positive infinity makes SetRotation snap instantly.
    /// </summary>
    [HideInInspector] public float turnSpeed = 1.0f;
    /// <summary>
    /// The per-frame rotation change, in degrees, above which UpdateTurn slows the agent.
    /// </summary>
    [Range(1.0f, 360.0f)]
    public float minAngleToSlowDown = 1.0f;

    public const float BASE_MOVE_SPEED = 2.0f;
    public const float BASE_ANIM_SPEED = 1.0f;

    public bool usingAnimSim;

    protected bool revealRooms;
    protected RoomTrigger lastRoomTrigger;

    Animator animator;
    AnimSimulator animSim;

    /// <summary>
    /// Returns the knowledge container's id when one is assigned, and otherwise the GameObject
    /// name.
    /// </summary>
    public string GetID() {
        return actorKnowledgeDataContainer ? actorKnowledgeDataContainer.data.id : gameObject.name;
    }

    /// <summary>
    /// Tries three sources in order: the localized term under the current level, the same term
    /// under the fallback level prefix, and then the container's data name or the GameObject name.
    /// For level X and id Bob, the first term looked up is X/KNOWLEDGE_NAME_Bob.
    /// </summary>
    public string GetDisplayName()
    {
        string levelTermPrefix = GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_";
        string fallbackTermPrefix = Constants.LV_ID_TWO_BROTHERS + "/KNOWLEDGE_NAME_";
        string id = actorKnowledgeDataContainer ? actorKnowledgeDataContainer.data.id : gameObject.name;

        string retval = I2.Loc.LocalizationManager.GetTranslation(levelTermPrefix + id);
        if (string.IsNullOrEmpty(retval))
        {
            retval = I2.Loc.LocalizationManager.GetTranslation(fallbackTermPrefix + id);
        }

        if (string.IsNullOrEmpty(retval))
        {
            retval = actorKnowledgeDataContainer != null ? 
            actorKnowledgeDataContainer.data.name : gameObject.name;
        }
        
        return retval;
    }

    public NavMeshAgent agent { get; protected set; }
    public ActorScheduleController scheduleController { get; protected set; }
    public bool invisible { get; protected set; }

    public bool RevealRooms
    {
        get
        {
            return revealRooms;
        }
        set
        {
            // Changing the flag re-sends enter or exit to the last recorded room trigger, so the
            // room's state follows the new value without the actor having to move.
            revealRooms = value;

            if (lastRoomTrigger != null)
            {
                if (value)
                {
                    lastRoomTrigger.OnEnter(this.gameObject);
                }
                else
                {
                    lastRoomTrigger.OnExit(this.gameObject);
                }
            }
        }
    }

    public ActorFacingController actorFacingController { get; protected set; }
    public ActorLocomotionController actorLocomotionController { get; protected set; }
    public ActorAttachmentController actorAttachmentController { get; protected set; }
    public ActorFootprintController actorFootprintController { get; protected set; }

    protected Vector3 destination;
    protected Vector3 lastVelocity;
    protected Vector3 presentPosition;
    protected Quaternion presentRotation;

    public bool IsPlayer { get; private set; }

    public ActorDialogueContainer dialogueContainer;

    public Sprite defaultPortrait;
    public PortraitPool portraits;
    public string neutralPortraitID;

    //  ___ _  _ ___ _____ ___   _   _    ___ ___ _  _ 
    // |_ _| \| |_ _|_   _|_ _| /_\ | |  |_ _/ __| __|
    //  | || .` || |  | |  | | / _ \| |__ | |\__ \ _| 
    // |___|_|\_|___| |_| |___/_/ \_\____|___|___/___|

    /// <summary>
    /// Initialize this actor
    /// </summary>
    public virtual void Initialize(LevelController lc, PlayerController pc, UIManager um, KnowledgeController kc,
                                   DialogueController dc, InterrogationController ic, SettingsController sc)
    {
        IsPlayer = this.CompareTag("Player");

        agent = GetComponentInChildren<NavMeshAgent>();
        if (agent)
        {
            // The agent may not rotate the transform; SetRotation handles facing instead.
            agent.updateRotation = false;
        }

        animator = GetComponentInChildren<Animator>();
        animSim = GetComponentInChildren<AnimSimulator>();

        if (animator)
        {
            // Clears every trigger parameter so that triggers set before initialization don't
            // fire.
            for (int i = 0; i < animator.parameters.Length; i++)
            {
                if (animator.parameters[i].type == AnimatorControllerParameterType.Trigger)
                {
                    animator.ResetTrigger(animator.parameters[i].nameHash);
                }
            }
        }

        outlines = GetComponentsInChildren<Outline>();

        if (waypointController)
        {
            waypointController.AssignActor(this);
            ResetTransform();
        }
            
        scheduleController = GetComponent<ActorScheduleController>();
        // time is replaced by whatever LocalTimeline is on this GameObject, and becomes null if
        // there is none.
        time = GetComponent<LocalTimeline>();

        if (scheduleController)
        {
            // Both panels are fetched by name and cast. The schedule receives callbacks into them,
            // into the knowledge controller and into the interrogation controller.
            UI_DialoguePanel dp = um.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
            UI_SchedulePanel sp = um.GetPanel(PanelGroupType.HUD, "schedule") as UI_SchedulePanel;

            scheduleController.Initialize(lc, sc, name,animator, animSim, time, waypointController, agent, 
                kc.AddKnowledgeList, dp.UpdateTextForTestimony, sp.UpdateActionGroupNotificationState, 
                sp.UpdateActionSelectionState, ic.InterruptTestimony);
        }

        if (losController == null)
        {
            losController = GetComponentInChildren<LOSController>();
        }

        this.dc = dc;
        init = true;

        // This snapshot is restored by ResetTransform outside editing mode.
        presentPosition = transform.position;
        presentRotation = transform.rotation;

        actorFacingController = GetComponentInChildren<ActorFacingController>();
        actorFootprintController = GetComponentInChildren<ActorFootprintController>();
        actorLocomotionController = GetComponentInChildren<ActorLocomotionController>();
        actorAttachmentController = GetComponentInChildren<ActorAttachmentController>();

        // Sub-controllers are fetched after the agent, so that locomotion can set the agent's
        // updatePosition and the footprint controller can register its evidence with the level.
        if (actorLocomotionController)
        {
            actorLocomotionController.Initialize(agent);
        }
        if (actorFootprintController)
        {
            actorFootprintController.Init(lc);
        }

        if (dialogueContainer)
        {
            dialogueContainer.Initialize(name);
        }

        if(portraits != null){
            portraits.Initialize();
        }
    }

    public void OnLoadData(SavedGameData.Actor actor)
    {
        // A blank saved ID keeps the current one instead of erasing it.
        if (!string.IsNullOrEmpty(actor.neutralPortraitID))
        {
            neutralPortraitID = actor.neutralPortraitID;
        }
    }

    public SavedGameData.Actor OnSaveData()
    {
        var retval = new SavedGameData.Actor();
        retval.ID = GetID();
        retval.neutralPortraitID = neutralPortraitID;

        return retval;
    }

    //  ___ ___ _   _ _    ___  ___   _    ___ ___ ___ ___ ___ _  _ 
    // | _ \ __| | | | |  |_ _|/ _ \ / \  | __|_ _| __| __|_ _| \| |
    // |   / _|| |_| | |__ | || (_) / _ \ | _| | || _|| _| | || .` |
    // |_|_\___|\___/|____|___\___/_/ \_\|_| |___|_| |___|___|_|\_|

    protected virtual void Update()
    {
        if (!init) return;
        // Casting to object compares the raw reference and skips Unity's overloaded null check.
        if ((object)agent == null) { return; }

        if (init && agent.enabled)
        {
            SetupAgentLocomotion();
        }

        // ignoreArrivalCheck stays true for 0.1 s after a waypoint step, so the same arrival isn't
        // handled again before the new destination takes effect.
        if (!ignoreArrivalCheck && Arrived())
        {
            OnArrival();
        }
        UpdateTurn();
    }

    /// <summary>
    /// In editing mode, warps the agent to the waypoint controller's current waypoint. Otherwise,
    /// returns to the position and rotation captured in Initialize and sets that position as the
    /// stored destination. Does nothing before Initialize.
    /// </summary>
    public void ResetTransform()
    {
        if (!init)
        {
            return;
        }

        if (GameManager.Mode == GameMode.Editing)
        {
            Vector3 waypoint = waypointController.GetWaypoint();
            if (agent)
            {
                agent.Warp(waypoint);
            }
        }
        else
        {
            destination = presentPosition;
            if (agent)
            {
                agent.Warp(presentPosition);
            }
            transform.rotation = presentRotation;
        }
    }

    protected bool Arrived()
    {
        // No agent, or no desired velocity, counts as arrived. Otherwise the actor must be within
        // 0.1 units of the agent's destination.
        if (agent == null) return true;
        if (agent.desiredVelocity.sqrMagnitude <= 0) { return true; }
        return (Vector3.Distance(transform.position, agent.destination) <= 0.1f);
    }

    private bool ignoreArrivalCheck;

    protected IEnumerator DelayArrivalCheck()
    {
        ignoreArrivalCheck = true;
        yield return new WaitForSeconds(0.1f);
        ignoreArrivalCheck = false;
    }

    protected virtual void OnArrival()
    {
        // Only actors without a schedule advance the waypoint here. In both cases, an enabled
        // agent is sent to the waypoint controller's current waypoint.
        if (waypointController != null)
        {
            if (scheduleController == null)
            {
                waypointController.OnArrival();
                StartCoroutine(DelayArrivalCheck());
            }
            if (agent.enabled)
            {
                agent.SetDestination(waypointController.GetWaypoint());
            }
        }
    }

    protected bool delayLocomotionCheck; 

    protected virtual void SetupAgentLocomotion()
    {
        // Skipped for 0.1 s after OnForceResume; see DelayLocomotionCheck.
        if (delayLocomotionCheck) { return; }

        float magnitude = 0f;
        // Speed stays 0 while the agent is off the NavMesh or stopped, so the animation idles.
        if (agent.isOnNavMesh && !agent.isStopped)
        {
            magnitude = agent.desiredVelocity.magnitude;
        }

        // Identity means no facing change, and SetRotation ignores it.
        Quaternion lookRotation = Quaternion.identity;
        if (turnTowardTarget)
        {
            Vector3 target = turnTargetPos;
            // The target is flattened to the actor's height so that facing stays horizontal.
            target.y = transform.position.y;
            float distanceToTarget = (target - transform.position).magnitude;

            // Faces the target directly in editing mode or within 2 units. Farther away, it faces
            // the direction of travel.
            if (GameManager.Mode == GameMode.Editing || distanceToTarget < 2.0f)
            {
                Vector3 direction = (target - transform.position);
                lookRotation = Quaternion.LookRotation(direction.normalized);
            }
            else
            {
                if (agent.desiredVelocity != Vector3.zero)
                {
                    lookRotation = Quaternion.LookRotation(agent.desiredVelocity);
                }
            }
        }
        else
        {
            if (agent.desiredVelocity != Vector3.zero)
            {
                lookRotation = Quaternion.LookRotation(agent.desiredVelocity);
            }
        }

        if (actorLocomotionController)
        {
            actorLocomotionController.UpdateLocomotion(magnitude, GetAngleFromAgentVelocity());
        }
        SetRotation(lookRotation);
    }

    public void SetMoveSpeed(float moveSpeed)
    {
        this.moveSpeed = moveSpeed;
    }

    public void ForceUpdateLocomotion()
    {
        SetupAgentLocomotion();
    }

    void UpdateTurn() 
    {
        // While the timeline records but recording isn't allowed, agent speed and prevRotation are
        // left untouched.
        if (time != null && time.isRecording)
        {
            if (!time.allowRecording)
            {
                return;
            }
        }
        
        float deltaAngle = Mathf.Abs(Quaternion.Angle(transform.rotation, prevRotation));
        // Turning more than minAngleToSlowDown degrees in a frame scales the base speed by (360 -
        // angle) / 720. A 180 degree turn gives 2 * 180 / 720 = 0.5, and even a 2 degree turn
        // gives about 0.99, roughly half of the base speed of 2. Otherwise moveSpeed applies.
        agent.speed = deltaAngle > minAngleToSlowDown ? 
            BASE_MOVE_SPEED * (360 - deltaAngle) / (360 + 360) : moveSpeed;
        prevRotation = transform.rotation;
    }

    Quaternion prevRotation;

    void SetRotation(Quaternion _lookRotation)
    {
        if (_lookRotation == Quaternion.identity)
        {
            return;
        }
        if (turnSpeed == float.PositiveInfinity)
        {
            transform.rotation = _lookRotation;
            return;
        }
        // Turns by at most turnAngle * deltaTime * turnSpeed degrees, for example 150 * 0.02 * 1 =
        // 3 degrees in a 50 fps frame. Pitch and roll are then zeroed so only yaw remains.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, _lookRotation, turnAngle * Time.deltaTime * turnSpeed);
        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
    }

    /// <summary>
    /// Converts the desired velocity into the actor's local space and returns its heading in
    /// degrees: 0 straight ahead, 90 to the right, -90 to the left, and near 180 behind.
    /// </summary>
    float GetAngleFromAgentVelocity() {
        Vector3 desiredVelocity = agent.desiredVelocity; 
        Vector3 relativeDirection = Quaternion.Inverse(transform.rotation) * desiredVelocity; 
        return (Mathf.Atan2(relativeDirection.x, relativeDirection.z) * 180) / 3.14159f; 
    }

    /// <summary>
    /// Blocks SetupAgentLocomotion for 0.1 s after a resume.
    /// </summary>
    protected IEnumerator DelayLocomotionCheck()
    {
        delayLocomotionCheck = true;
        yield return new WaitForSeconds(0.1f);
        delayLocomotionCheck = false;
    }

    // _____ ___ __  __ _    ___ ___  ___ 
    // |_   _|_ _|  \/  | |  | _ \ __|/ __|
    //   | |  | || |\/| | |__|   / _| \__ \
    //   |_| |___|_|  |_|____|_|_\___|___/

    public virtual void OnForceStop()
    {
        if (agent == null)
        {
            Debug.LogError(name + ": agent is null!");
        }
        else
        {
            // Destination and velocity are kept for OnForceResume. Velocity is zeroed and
            // locomotion is given speed 0, but isStopped is not set here.
            destination = agent.destination;
            lastVelocity = agent.velocity;

            agent.velocity = Vector2.zero;

            if (actorLocomotionController)
            {
                actorLocomotionController.UpdateLocomotion(0.0f, GetAngleFromAgentVelocity());
            }
        }
    }

    public virtual void OnForceResume()
    {
        if (agent == null)
        {
            Debug.LogError(name + ": agent is null!");
        }
        else
        {
            // The GameObject is reactivated if it was inactive.
            if(!gameObject.activeSelf){
                gameObject.SetActive(true);
            }
            if (agent.enabled)
            {
                agent.isStopped = false;
            }

            // A stored destination of exactly Vector3.zero is treated as no destination.
            // Otherwise, unless the actor has already arrived, the path and the velocity from
            // before the stop are restored.
            if (destination != Vector3.zero)
            {
                if (!Arrived())
                {
                    agent.SetDestination(destination);
                    agent.velocity = lastVelocity;
                }
            }
            StartCoroutine(DelayLocomotionCheck());
        }
    }

    public void ForceSetDestination(Vector3 v)
    {
        if (agent == null)
        {
            Debug.LogError(name + ": agent is null!");
        }
        else
        {
            destination = v;
            agent.SetDestination(destination);
        }
    }

    /// <summary>
    /// Moves only while the timeline is recording and unpaused; in every other state the actor is
    /// force-stopped.
    /// </summary>
    public void UpdateTemporalState()
    {
        if (time.isRecording)
        {
            if (time.isPaused)
            {
                OnForceStop();
            }
            else
            {
                OnForceResume();
            }
        }
        else
        {
            OnForceStop();
        }
    }
    
    // _   _ ___ _  _ ___ ___ _    ___ ___ _  _ _____ ___ 
    // | | | |_ _| \| |_ _/ __| |  |_ _/ __| || |_   _/ __|
    // | |_| || || .` || | (_ | |__ | || (_ | __ | | | (__ 
    //  \___/|___|_|\_|___\___|____|___\___|_||_| |_|\___|

    public virtual void OnHighlight()
    {
        // Enables every Outline found in Initialize. OnUnhighlight disables them and skips null
        // entries.
        if (outlines == null || outlines.Length == 0) return;

        for (int i = 0; i < outlines.Length; i++)
        {
            if (!outlines[i].enabled)
            {
                outlines[i].enabled = true;
            }
        }
    }

    public virtual void OnUnhighlight()
    {
        if (outlines == null || outlines.Length == 0) return;

        for (int i = 0; i < outlines.Length; i++)
        {
            if (outlines[i] == null) { continue; }
            if (outlines[i].enabled)
            {
                outlines[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Any collider carrying an IEnterable is told that this actor's GameObject entered or left.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider col)
    {
        IEnterable enterable = col.GetComponent<IEnterable>();
        if (enterable != null) { enterable.OnEnter(this.gameObject); }
    }

    protected virtual void OnTriggerExit(Collider col)
    {
        IEnterable enterable = col.GetComponent<IEnterable>();
        if (enterable != null) { enterable.OnExit(this.gameObject); }
    }

    // ___ _  _ ___ _   _ _____    __   _   ___ _____ ___ ___ ___ _  _ 
    // |_ _| \| | _ \ | | | _ \ \  / /  /_\ | _ \_   _|_ _| __| _ \ \| |
    //  | || .` |  _/ |_| |  _/\ \/ /  / _ \|   / | |  | || _||   / .` |
    // |___|_|\_|_|  \___/|_|   \  /  /_/ \_\_|_\ |_| |___|___|_|_\_|\_|

    public bool turnTowardTarget;
    public Vector3 turnTargetPos;

    public void ResetWayPointData()
    {
        waypointController.OnClear();
    }

    public WaypointData GetWaypointData()
    {
        return waypointController.waypointData;
    }

    /// <summary>
    /// A null list is ignored. The list is shared with the schedule controller, and its first entry
    /// becomes the current waypoint data. An empty list instead gets a default entry with Start at
    /// the origin and End one unit forward, while the waypoint controller's data stays as it was.
    /// </summary>
    public void SetWaypointDataList(List<WaypointData> list)
    {
        if (list == null) { return; }
        scheduleController.waypointsList = list;
        if (list.Count > 0)
        {
            waypointController.waypointData = list[0];
        }
        else
        {
            list.Add(new WaypointData());
            list[0].waypoints.Add(new Waypoint("Start", Vector3.zero));
            list[0].waypoints.Add(new Waypoint("End", Vector3.forward));
        }  
    }

    public void SetWaypointVisibility(bool visible)
    {
        if (visible) { waypointController.Show(); }
        else { waypointController.Hide(); }
    }

    /// <summary>
    /// Warps without pathing, either to the current waypoint or to the given position.
    /// </summary>
    public void WarpToWaypoint()
    {
        agent.Warp(waypointController.GetWaypoint());
    }

    public void WarpToWaypoint(Vector3 pos)
    {
        agent.Warp(pos);
    }

    public void SetInvisibility(bool invisible)
    {
        // The line-of-sight controller takes precedence, and the renderer is toggled only when
        // there is none.
        this.invisible = invisible;

        if (losController != null)
        {
            losController.SetInvisibility(invisible);
        }
        else if (renderer != null)
        {
            renderer.enabled = !invisible;
        }
    }

    public void SetLOSFunction(bool val, bool isPrimary)
    {
        if (losController)
        {
            losController.SetActive(val, isPrimary);
        }
    }

    /// <summary>
    /// Looks up the expression first, then the neutral portrait ID. Falls back to defaultPortrait
    /// when neither key exists or portraits is null.
    /// </summary>
    public Sprite GetPortrait(string expression)
    {
        if(portraits != null){

            if (!string.IsNullOrEmpty(expression) && portraits.dict.ContainsKey(expression))
            {
                return portraits.dict[expression].sprite;
            }
            else if (!string.IsNullOrEmpty(neutralPortraitID) && portraits.dict.ContainsKey(neutralPortraitID))
            {
                return portraits.dict[neutralPortraitID].sprite;
            }            
        }
        return defaultPortrait;
    }
}
