using UnityEngine;

/// <summary>
/// Informs the associated base ui group when attached to an animation
/// state. Scripts informs in the callback function <c>OnStateExit</c>.
/// </summary>
public class BaseUIGroupStateValidator : StateMachineBehaviour
{
    /// <summary>
    /// Cached on the first exit. If none is found, the lookup repeats on every later exit, on the
    /// Animator's own object only.
    /// </summary>
    BaseUIGroup baseUIGroup;
   
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (animator)
        {
            if (baseUIGroup == null)
            {
                baseUIGroup = animator.GetComponent<BaseUIGroup>();
            }
            if (baseUIGroup)
            {
                baseUIGroup.OnStateExit(stateInfo);
            }
        }
    }
}
