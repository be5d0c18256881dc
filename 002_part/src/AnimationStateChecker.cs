/*
 * When an animator state is entered, looks up the BaseActor on the parent of the Animator's
 * transform and caches it; exiting a state only calls the base behaviour.
 */
using UnityEngine;

public class AnimationStateChecker : StateMachineBehaviour {
    public bool activateBlend = true;
    BaseActor actor;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        // The lookup retries on later state entries while the cache is still null, and is skipped
        // for an Animator with no parent.
        if(actor == null && animator.transform.parent != null)
        {
            actor = animator.transform.parent.GetComponent<BaseActor>();
        }
        
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        
    }
}
