/*
 * Wraps a Locomotion object that drives either the Animator or an AnimSimulator, and lets callers
 * push speed and direction into it each frame. Initialize must run before UpdateLocomotion.
 */
using UnityEngine;
using UnityEngine.AI;

public class ActorLocomotionController : MonoBehaviour
{
    Animator animator;
    AnimSimulator animSim;
    Locomotion locomotion;
    
    public bool useRootMotion;
    public bool useTargetMatch;
    public ActorLocomotionAdjustment adjustmentType;
    public bool lerp;
    public float targetMatchThreshold = 0.2f;
    public float adjustmentDist = 0.2f;
    public float adjustmentSpeed = 1.0f;

    public bool onAnimatorMoveActive;
    public bool isPlayer; 
    public bool usingAnimSim;
    public bool debug;

    public void Initialize(NavMeshAgent agent)
    {
        animator = GetComponent<Animator>();
        animSim = GetComponent<AnimSimulator>();

        locomotion = new Locomotion(animator, animSim, usingAnimSim);

        if (agent)
        {
            // With root motion on, the agent stops writing its simulated position to the
            // transform, which leaves movement to the animation.
            agent.updatePosition = !useRootMotion;
        }

        if (!isPlayer)
        {
            onAnimatorMoveActive = true;
        }
    }

    void OnAnimatorMove()
    {
    }

    /// <summary>
    /// Forwards speed and direction unchanged to the Locomotion built in Initialize.
    /// </summary>
    public bool UpdateLocomotion(float speed, float direction)
    {
        if (debug)
        {
            Debug.Log(transform.parent.name + ": Updating locomotion." + speed);
        }
        locomotion.Do(speed, direction);
        return true;
    }
}
