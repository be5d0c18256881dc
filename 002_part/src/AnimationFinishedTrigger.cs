using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Simple script that allows you to trigger an event when any external animation finishes.
/// Currently used for dog actor.
/// </summary>
public class AnimationFinishedTrigger : MonoBehaviour
{
    public UnityAction onAnimationFinishedEvent;

    /// <summary>
    /// Called from an animation event. Does nothing while no listener is assigned.
    /// </summary>
    public void OnAnimationFinished()
    {
        if(onAnimationFinishedEvent != null)
        {
            onAnimationFinishedEvent();
        }
    }
}
