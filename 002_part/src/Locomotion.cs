using UnityEngine;

/// <summary>
/// Writes the locomotion parameters "Speed" and "Direction" (degrees, positive to the right) to the
/// actor's Animator, or to the AnimSimulator's Animator when the actor is simulated.
/// </summary>
public class Locomotion
{
    static readonly int speedId = Animator.StringToHash("Speed");
    static readonly int directionId = Animator.StringToHash("Direction");

    readonly Animator animator;

    public Locomotion(Animator animator, AnimSimulator animSim, bool usingAnimSim)
    {
        this.animator = usingAnimSim && animSim ? animSim.GetComponent<Animator>() : animator;
    }

    public void Do(float speed, float direction)
    {
        // An actor without an Animator has nothing to drive.
        if (animator == null) return;

        animator.SetFloat(speedId, speed);
        animator.SetFloat(directionId, direction);
    }
}
