/*
 * Fades lights and material emission around the time window. Awake records each light's intensity
 * and each material's emission color and keyword. Inside the window everything runs at full
 * strength. Within lightsActivationTimeSpan minutes before startHour or after endHour, values ramp
 * between zero or black and the recorded ones; at other times lights and emission are switched
 * off. OnDestroy puts the recorded emission keyword and color back on the materials.
 */
using UnityEngine;

public class TimeBasedLights : TimeBasedComponent
{
    [Range(0, 60), Tooltip("Time that it takes for lights to transition to their original intensity in minutes")]
    public int lightsActivationTimeSpan = 1;
    public Material[] materials;
    public Light[] lights;

    const float EmissionIntensityDelta = 0.01f;
    const float LightIntensityDelta = 0.01f;

    float[] intensities;

    Color[] emissionColors;
    bool[] emission;

    Color tColor;

    private void Awake()
    {
        // Awake reads lights and materials without null checks, so both arrays must be assigned.
        intensities = new float[lights.Length];
        for (int i = 0; i < lights.Length; ++i)
        {
            intensities[i] = lights[i].intensity;
        }

        emissionColors = new Color[materials.Length];
        emission = new bool[materials.Length];
        for (int i = 0; i < materials.Length; ++i)
        {
            emissionColors[i] = materials[i].GetColor("_EmissionColor");
            emission[i] = materials[i].IsKeywordEnabled("_EMISSION");
        }
    }

    protected override void TimeUpdate(bool enable, float curTime)
    {
        // x is the distance in hours to the nearer window edge. The span is in minutes, so a span
        // of 1 allows ramping within 1/60 hour of either edge.
        var x = Mathf.Min(Mathf.Abs(startHour - curTime), Mathf.Abs(endHour - curTime));
        if (enable)
        {
            // Passing ta 0, tb 1 and tx 1 makes the interpolation return the full recorded value;
            // tx 0 below gives zero or black.
            ProcessLights(true, 0, 1, 1);
            ProcessEmissions(true, 0, 1, 1);
        }
        else if (x <= lightsActivationTimeSpan / 60f)
        {
            // For example, with start 18, a one-minute span and time 17.99, the ramp runs from
            // about 17.983 to 18 and gives about 0.4 of full strength.
            if (Mathf.Abs(startHour - curTime) < Mathf.Abs(endHour - curTime))
            {
                ProcessLights(true, startHour - lightsActivationTimeSpan / 60f, startHour, curTime);
                ProcessEmissions(true, startHour - lightsActivationTimeSpan / 60f, startHour, curTime);
            }
            else
            {
                // After end, the time is mirrored around endHour, so brightness falls from full at
                // endHour to zero one span later.
                ProcessLights(true, endHour - lightsActivationTimeSpan / 60f, endHour, 2 * endHour - curTime);
                ProcessEmissions(true, endHour - lightsActivationTimeSpan / 60f, endHour, 2 * endHour - curTime);
            }
        }
        else
        {
            ProcessLights(false, 0, 1, 0);
            ProcessEmissions(false, 0, 1, 0);
        }
    }

    private void ProcessEmissions(bool enable, float startTime, float endTime, float curTime)
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                // The color is set only when the keyword is already on. A material whose emission
                // was just enabled gets its ramped color on the next frame, and a disabled one is
                // set to black as it turns off.
                if (materials[i].IsKeywordEnabled("_EMISSION"))
                {
                    if (!enable)
                    {
                        materials[i].DisableKeyword("_EMISSION");
                    }
                    materials[i].SetColor("_EmissionColor", GetRelativeColorValue(Color.black, emissionColors[i], startTime, endTime, curTime));
                }
                else if (enable)
                {
                    materials[i].EnableKeyword("_EMISSION");
                }
            }
        }
    }

    private void ProcessLights(bool enable, float startTime, float endTime, float curTime)
    {
        if (lights != null)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                // As with emission, a light enabled this frame gets its intensity on the next
                // frame, and a light being disabled is set to zero.
                if (lights[i].enabled)
                {
                    if (!enable)
                    {
                        lights[i].enabled = false;
                    }
                    lights[i].intensity = GetRelativeFloatValue(0, intensities[i], startTime, endTime, curTime);
                }
                else if (enable)
                {
                    lights[i].enabled = true;
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                if (emission[i])
                {
                    materials[i].EnableKeyword("_EMISSION");
                }
                else
                {
                    materials[i].DisableKeyword("_EMISSION");
                }
                materials[i].SetColor("_EmissionColor", emissionColors[i]);
            }
        }
    }
}
