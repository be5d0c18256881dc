/*
 * Keeps a particle system in step with the game clock. The first TimeUpdate takes the
 * ParticleSystem, stops it, fixes the seed so replays repeat, and resets it. Looping systems play
 * throughout the window. One-shot systems play only for their duration after startHour or
 * altStartHour, with timeConvertion turning seconds into clock units. During testimony or editing,
 * a frame where the clock stood still or went back clears the system and re-simulates it to the
 * current time.
 */
using UnityEngine;

public class TimeBasedParticleSystem : TimeBasedComponent
{
    /// <summary>
    /// This is clock time per second of particle duration, so a 10 s system spans 0.6. InitIfNeeded
    /// sets it to 1 when engine time is used.
    /// </summary>
    float timeConvertion = 0.06f;

    ParticleSystem ps;
    float prevTime;

    ParticleSystem.Particle[] pp;

    protected override void TimeUpdate(bool enable, float curTime)
    {
        InitIfNeeded(startHour, endHour, curTime);

        if (ps.main.loop)
        {
            ProcessPS(enable, startHour, endHour, curTime);
        }
        else
        {
            // For example, duration 5 and start 10 give a one-shot window from 10 to 10.3.
            if ((curTime >= startHour && curTime <= startHour + (ps.main.duration * timeConvertion)))
            {
                ProcessPS(enable, startHour, endHour, curTime);
            }
            else if (alsoUseAltHours && (curTime >= altStartHour && curTime <= altStartHour + (ps.main.duration * timeConvertion)))
            {
                ProcessPS(enable, altStartHour, altEndHour, curTime);
            }
            else
            {
                ProcessPS(false, startHour, endHour, curTime);
            }
        }


        prevTime = curTime;
    }

    private void ProcessPS(bool enable, float startTime, float endTime, float curTime)
    {
        if (ps != null)
        {
            if (enable)
            {
                if (IsTestimonyActive || GameManager.Mode == GameMode.Editing)
                {
                    // A still clock re-simulates the system to the same time every frame, which
                    // holds the particles frozen.
                    if (prevTime == curTime)
                    {
                        Simulate(startTime, endTime, curTime);
                    }
                    else if (prevTime > curTime)
                    {
                        Simulate(startTime, endTime, curTime);
                    }
                    else if (ps.isStopped || ps.isPaused)
                    {
                        ps.Play();
                    }
                }
                else if (ps.isStopped || ps.isPaused)
                {
                    ps.Play();
                }
            }
            else if (!ps.isStopped)
            {
                // Simulate(0, true, true) restarts the system and its children at time zero, so
                // stopping leaves nothing on screen.
                ps.Simulate(0, true, true);
                ps.Stop();
            }
        }
    }

    private void InitIfNeeded(float startTime, float endTime, float curTime)
    {
        if (ps == null)
        {
            ps = GetComponent<ParticleSystem>();
            ps.Stop();
            if (ps.useAutoRandomSeed)
            {
                ps.useAutoRandomSeed = false;
                // Seed 1 replaces only an automatic seed; a seed set by hand is kept.
                ps.randomSeed = 1;
            }

            ps.Simulate(0, true, true);
        }

        if (useEngineTime)
        {
            timeConvertion = 1f;
        }
    }

    private void Simulate(float startTime, float endTime, float curTime)
    {
        ps.Clear(true);
        float simulateTime = 0;
        if (ps.main.loop)
        {
            // Looping systems simulate the elapsed time inside the window, wrapping past midnight
            // like the base class, converted from clock hours into seconds.
            simulateTime = GetRelativeFloatValue(0, endTime > startTime ? endTime - startTime : 24f - startTime + endTime, startTime, endTime, curTime) / timeConvertion;
        }
        else
        {
            // One-shot systems map window time onto 0..duration seconds. For example, start 10,
            // duration 5, conversion 0.06 and time 10.15 give 2.5 s.
            simulateTime = GetRelativeFloatValue(0, ps.main.duration, startTime, startTime + (ps.main.duration * timeConvertion), curTime);
        }

        // Outside a one-shot's duration the system is simply left cleared.
        if (ps.main.loop || (curTime >= startTime && curTime <= startTime + (ps.main.duration * timeConvertion)))
        {
            ps.Simulate(0, true, true);
            if (simulateTime > 0)
            {
                // The restart above runs first, and this second call advances without restarting
                // by the computed seconds.
                ps.Simulate(simulateTime, true, false);
            }
        }
    }
}
