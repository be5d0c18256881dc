using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;

/// <summary>
/// Class representing your character in the scene.
/// Must perform some additional tasks unlike non-player characters.
/// </summary>
public class PlayerActor : BaseActor
{
    #region Fields
    /// <summary>
    /// Shown while the target marker is active; Update then keeps the actual marker on the agent's
    /// destination.
    /// </summary>
    [SerializeField]
    GameObject targetDestinationMarker;
    [SerializeField]
    GameObject actualDestinationMarker;

    public float speedWalk = 2.0f;
    public float speedRun = 4.0f;
    public float acceleration = 2.0f;
    public float minWalkDist = 5.0f;
    Vector3 destinationRawPos;
    bool activateMovementMarker = false;
    [SerializeField]
    float destinationMarkerOffset = 0.2f;

    public Transform head;

    protected UnityAction onArrival = null;

    PlayerController pc;
    #endregion
    #region Core Unity Functions
    #region Initialization
    /// <summary>
    /// Stores the player controller, turns root motion off, starts at walk speed and force-stops,
    /// so the player begins standing still.
    /// </summary>
    public override void Initialize(LevelController lc, PlayerController pc, 
                           UIManager um, KnowledgeController kc, 
                           DialogueController dc, InterrogationController ic,
                           SettingsController sc)
    {
        base.Initialize(lc, pc, um, kc, dc, ic, sc);

        this.pc = pc;

        // The player is moved by the agent with root motion off. Recordable actors switch root
        // motion on only while recording.
        if (actorLocomotionController)
            actorLocomotionController.onAnimatorMoveActive = false;

        SetMoveSpeed(speedWalk);

        OnForceStop();
    }
    #endregion
    #endregion
    #region Movement properties
    float currentSpeed;
    float targetSpeed;
    #endregion
    #region Init Variables
    float lerp;
    #endregion
    #region Core Functions

    /// <summary>
    /// Clears campaign action. 
    /// Important: Should always be executed after each successful arrival;
    /// </summary>
    public void ClearArrivalAction()
    {
        onArrival = null;
        turnTowardTarget = false;
    }
    /// <summary>
    /// Allows the actor to move towards the specified hit location
    /// </summary>
    /// <param name="hit">Hit.</param>
    public void SetDestination(RaycastHit hit)
    {
        if (GameManager.Mode == GameMode.Editing) return;
        
        destinationRawPos = hit.point;

        // Height comes from the hit object's transform, not the hit point, so the raw position
        // sits at that object's base height.
        destinationRawPos.y = hit.transform.position.y;

        // Guarded because the agent is disabled at times, for example while OnLoadData moves the
        // transform.
        if(agent.isActiveAndEnabled)
            agent.destination = hit.point;

        // Consumed by the next Update, which shows the marker at the agent's destination.
        activateMovementMarker = true;
    }

	/// <summary>
	/// Allow an actor to get distracted by something beside running to a destination.
	/// For the purposes of distraction, the distracted target object will call this method
	/// to set itself as the actor's destination while giving a delay to allow the actor to move
	/// towards the position. Once arrived at the target position, the target will perform the action
	/// set by the SetOnArrival method. The target position here is the final location of the target
	/// object while the interaction position is where the actor should interact with the target.
	/// </summary>
	/// <param name="onArrival">On arrival.</param>
	/// <param name="targetPos">Target position.</param>
	/// <param name="interactionPos">Interaction position.</param>
	public void SetOnArrivalAction(UnityAction onArrival, Vector3 targetPos, Vector3 interactionPos)
    {
        // The agent walks to interactionPos but the actor turns toward targetPos. OnArrival runs
        // the callback once and then clears it.
        turnTowardTarget = true;
        this.onArrival = onArrival;
        this.turnTargetPos = targetPos;
        this.destinationRawPos = targetPos;
        if (agent.isActiveAndEnabled)
            agent.destination = interactionPos;
        activateMovementMarker = true;
        StartCoroutine(DelayArrivalCheck());
    }

	/// <summary>
	/// Retrieve the data stored from a save file
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="rotation">Rotation.</param>
	public void OnLoadData(float[] position, float[] rotation)
    {
        // The agent is disabled while the transform is set, so the agent does not drive the
        // position during the move.
        agent.enabled = false;
        // An empty array keeps the current value. A non-empty position needs 3 entries and a
        // rotation needs 4, or indexing throws.
        if (position.Length != 0)
        {
            transform.position = presentPosition = new Vector3(position[0], position[1], position[2]);
        }
        if (rotation.Length != 0)
        {
            transform.rotation = presentRotation = new Quaternion(rotation[0], rotation[1], rotation[2], rotation[3]);
        }
        agent.enabled = true;
        ForceSetDestination(transform.position);
        actualDestinationMarker.transform.position = agent.destination;
    }

    #region Event Functions
    /// <summary>
    /// Performs an action by setting the movement speed
    /// </summary>
    /// <param name="target">Target.</param>
    public void OnAction(Vector3 target)
    {
        //Check the distance of the target position before setting destination
        if ((target - transform.position).magnitude <= minWalkDist)
        {
            // Distance at or under minWalkDist walks, beyond it runs. With the defaults a target 5
            // units away walks and one 6 units away runs.
            targetSpeed = speedWalk;
        }
        else {
            targetSpeed = speedRun;
        }
        if (agent.isActiveAndEnabled)
            agent.isStopped = false;
    }

    /// <summary>
    /// Called when an interaction has been performed successfully
    /// </summary>
    /// <param name="target">Target.</param>
    public void OnInteractionSuccess(Vector3 target)
    {
        SetMoveSpeed(0.0f);
        if (agent.isActiveAndEnabled)
            agent.isStopped = true;
    }


    /// <summary>
    /// Perform a move action.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="doubleClick">Double click.</param>
    public void OnMove(Vector3 target, bool doubleClick)
    {
        //Check the distance of the target position before setting destination
        if (!doubleClick && (target - transform.position).magnitude <= minWalkDist)
        {
            // Same speed rule as OnAction, but a double click runs whatever the distance.
            targetSpeed = speedWalk;
        }
        else {
            targetSpeed = speedRun;
        }
        if (agent.isActiveAndEnabled)
            agent.isStopped = false;
    }

    protected override void OnArrival()
    {
        base.OnArrival();

        // A callback that registers a new arrival action from inside itself has it cleared by the
        // reset below.
        if (onArrival != null)
        {
            onArrival.Invoke();

            onArrival = null;

            turnTowardTarget = false;
        }
    }

    protected override void Update()
    {
        // The ease factor grows by deltaTime * acceleration and is clamped to 0..1. With
        // acceleration 2 it reaches 1 after 0.5 s, where currentSpeed equals targetSpeed and the
        // factor resets.
        if(currentSpeed != targetSpeed)
        {
            currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, lerp);
            lerp = Mathf.Clamp01(lerp + Time.deltaTime * acceleration);
        } else
        {
            lerp = 0;
        }
        SetMoveSpeed(currentSpeed);

        // Runs once per new destination, lifted by destinationMarkerOffset so the marker sits
        // above the ground.
        if (activateMovementMarker)
        {
            actualDestinationMarker.SetActive(true);
            actualDestinationMarker.transform.position = agent.destination + destinationMarkerOffset * Vector3.up;
            activateMovementMarker = false;
        }
        if (targetDestinationMarker.activeSelf)
        {
            if (!actualDestinationMarker.activeSelf)
                actualDestinationMarker.SetActive(true);
            actualDestinationMarker.transform.position = agent.destination;
        }
        // Runs last so the base update sees the speed set this frame.
        base.Update();
    }

    protected override void SetupAgentLocomotion()
    {
        base.SetupAgentLocomotion();
    }

    #endregion

    #endregion

    #region UI Related Functions

    public void OnShowDialogue()
	{
        OnForceStop();
	}

	public void OnHideDialogue()
	{
        OnForceResume();
    }

    /// <summary>
    /// The controller is told first, because deactivation stops this object's Update and its
    /// coroutines.
    /// </summary>
    public void OnShowTestimony()
    {
        pc.OnShowTestimony();
        gameObject.SetActive(false);
    }

    public void OnHideTestimony()
    {
        gameObject.SetActive(true);
    }

	#endregion


}
