/*
 * Keeps CloudShadows off at quality level 0. While testimony or questioning is active, it scales
 * the shadow speed by the clock's rate against frame time; at other times it restores the speed
 * read in Awake.
 */
using UnityEngine;
using EntroPi;

[RequireComponent(typeof(CloudShadows))]
public class TimeBasedCloudShadows : TimeBasedComponent
{
    public float deltaTimeMultiplier = 0.001f;
    CloudShadows cloudShadows;

    float baseSpeed;
    float prevTime;

    void Awake()
    {
        cloudShadows = GetComponent<CloudShadows>();
        baseSpeed = cloudShadows.SpeedMultiplier;
    }

    void Start()
    {
        cloudShadows.enabled = QualitySettings.GetQualityLevel() != 0;
    }

    protected override void TimeUpdate(bool enable, float curTime)
    {
        cloudShadows.enabled = QualitySettings.GetQualityLevel() != 0;
        if (IsTestimonyActive)
        {
            // Here the multiplier divides rather than multiplies. For example, base 1, a clock
            // step of 0.0002 in a 0.02 s frame and multiplier 0.001 give 0.0002 / 0.00002 = 10.
            cloudShadows.SpeedMultiplier = baseSpeed * (curTime - prevTime) / (Time.deltaTime * deltaTimeMultiplier);
        }
        else
        {
            cloudShadows.SpeedMultiplier = baseSpeed;
        }
        prevTime = curTime;
    }
}
