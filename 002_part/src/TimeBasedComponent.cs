/*
 * Drives subclasses from the game clock. Once Initialize has supplied the timeline and
 * interrogation controllers, each Update reads either engine time or time of day. It then checks
 * whether that time lies in the start–end window or the optional alternate window, and passes the
 * flag and the time to TimeUpdate. A main window whose start is not before its end wraps past
 * midnight. Before Initialize, Update does nothing. Subclasses use the GetRelative helpers to
 * interpolate values across a window.
 */
using UnityEngine;

/// <summary>
/// Base class for custom timebased components to extend
/// </summary>
public abstract class TimeBasedComponent : MonoBehaviour
{
    public float startHour;
    public float endHour;
    public bool alsoUseAltHours;
    public float altStartHour;
    public float altEndHour;
    [SerializeField]
    protected bool onlyShowDuringConfession = false;
    public bool useEngineTime;

    TimelineController tc;
    InterrogationController ic;
    const float HoursPerDay = 24f;
    bool init;

    protected abstract void TimeUpdate(bool enable, float curTime);

    /// <summary>
    /// This reads ic, so it is only valid after Initialize.
    /// </summary>
    protected bool IsTestimonyActive
    {
        get
        {
            return ic.TestimonyActive || ic.IsAsking;
        }
    }

    public void Initialize(GameManager gm)
    {
        tc = gm.timelineController;
        ic = gm.interrogationController;
        init = true;
    }

    private void Update()
    {
        if (!init)
        {
            return;
        }
        var curTime = useEngineTime ? tc.GetCurTime() : tc.GetTimeOfDay();

        // Confession-only components are forced off while testimony is active and the accusation
        // is not finished.
        if (onlyShowDuringConfession && ic.TestimonyActive && ic.AccusationMode != AccusationMode.Finished)
        {
            TimeUpdate(false, curTime);
            return;
        }

        if (startHour < endHour)
        {
            TimeUpdate(curTime >= startHour && curTime <= endHour || alsoUseAltHours && curTime >= altStartHour && curTime <= altEndHour, curTime);
        }
        else
        {
            // For a wrapped window with start 22 and end 2, times 23 and 1 count as inside and 12
            // does not. The alternate window is never treated as wrapped.
            TimeUpdate(curTime >= startHour || curTime <= endHour || alsoUseAltHours && curTime >= altStartHour && curTime <= altEndHour, curTime);
        }
    }

    protected float GetTimeScale()
    {
        return tc.GetTimeScale();
    }

    protected float GetRelativeFloatValue(float a, float b, float ta, float tb, float tx)
    {
        if (useEngineTime)
        {
            // Engine time is interpolated linearly with no wrap, and tx outside ta..tb
            // extrapolates.
            return a + (b - a) * (tx - ta) / (tb - ta);
        }
        else
        {
            // For a wrapped window the span wraps too: ta 22, tb 2, tx 23 gives a + (b-a) * 1/4, and
            // tx 1, after midnight, gives a + (b-a) * 3/4.
            return a + (b - a) * (tx - ta + (tb > ta || tx >= ta ? 0f : HoursPerDay)) / (tb > ta ? tb - ta : HoursPerDay - ta + tb);
        }
        
    }

    protected Color GetRelativeColorValue(Color a, Color b, float ta, float tb, float tx)
    {
        // Each channel, alpha included, is interpolated on its own over the same window.
        return new Color
        {
            r = GetRelativeFloatValue(a.r, b.r, ta, tb, tx),
            g = GetRelativeFloatValue(a.g, b.g, ta, tb, tx),
            b = GetRelativeFloatValue(a.b, b.b, ta, tb, tx),
            a = GetRelativeFloatValue(a.a, b.a, ta, tb, tx)
        };
    }

}
