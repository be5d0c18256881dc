/*
 * Scales the Animator's playback speed by how fast curTime changes between calls while a testimony
 * is active, and restores the speed captured in Awake otherwise. Example: curTime advancing by
 * 0.02 per call with a deltaPrecision of 0.01 gives twice baseSpeed.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[RequireComponent(typeof(Animator))]
public class TimeBasedAnimator : TimeBasedComponent
{
    [Range(0.001f, 0.01f)]
    public float deltaPrecision;

    Animator animator;
    float prevTime = 0;
    float baseSpeed;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        baseSpeed = animator.speed;
    }

    protected override void TimeUpdate(bool enable, float curTime)
    {
        if (IsTestimonyActive)
        {
            // While prevTime is 0, such as on the first sample, the call only records curTime. Abs
            // keeps the speed positive when time runs backward.
            if (prevTime != 0)
            {
                float deltaTime = curTime - prevTime;
                animator.speed = (Mathf.Abs(deltaTime / deltaPrecision)) * baseSpeed;
            }
            prevTime = curTime;
        }
        else
        {
            animator.speed = baseSpeed; 
        }
    }
}
