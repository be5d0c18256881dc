/*
 * Shakes the main camera inside the time window by writing a random offset to the
 * CameraMovementController's shakePositionOffset, and sets it back to zero when the window ends.
 * The controller lookup is retried on every update until it is found.
 */
using UnityEngine;

public class TimeBasedScreenShake : TimeBasedComponent
{
    protected bool init;
    protected CameraMovementController cmc;
    [SerializeField]
    protected float shakeAmount;
    [SerializeField]
    protected AnimationCurve shakeDecayGraph;

    protected void InitIfNeeded()
    {
        if (init)
        {
            return;
        }

        cmc = Camera.main.GetComponent<CameraMovementController>();
        if (cmc != null)
        {
            init = true;
        }
    }

    protected override void TimeUpdate(bool enable, float curTime)
    {
        InitIfNeeded();
        ProcessShake(enable, curTime);
    }

    private void ProcessShake(bool enable, float curTime)
    {
        if (!init)
        {
            return;
        }

        if (enable)
        {
            // Seeding from the clock in hundredths makes the same time give the same offset, so a
            // paused or scrubbed clock holds a steady, repeatable camera.
            Random.InitState(Mathf.RoundToInt(curTime * 100));
            // The curve is sampled at the window progress scaled to shakeAmount; for example,
            // shakeAmount 3 sampled halfway through gives 1.5. The curve value is the largest
            // length the offset can have.
            var peak = shakeDecayGraph.Evaluate(GetRelativeFloatValue(0, shakeAmount, startHour, endHour, curTime));
            cmc.shakePositionOffset = Random.insideUnitSphere * peak;
        }
        else if (cmc.shakePositionOffset != Vector3.zero)
        {
            cmc.shakePositionOffset = Vector3.zero;
        }
    }
}
