/*
 * Drives a line-of-sight setup made of LOSSource cameras and LOSObjectHider components. The far
 * clip plane of the first source camera is the inner distance, and that of the second is the outer
 * distance. SetLOSAdjust picks a target and a direction, and Update then moves both distances
 * toward their targets while adjustLOS is true. The active flag gates every enable, disable and
 * invisibility call, and SetActive orders its steps around that flag.
 */
using System.Collections.Generic;
using UnityEngine;
using LOS;

public class LOSController : MonoBehaviour
{
    [SerializeField]
    private List<LOSSource> sources = new List<LOSSource>();
    [SerializeField]
    private List<LOSObjectHider> hiders = new List<LOSObjectHider>();

    private List<Camera> losCameras = new List<Camera>();

    private bool active = true;

    // alterations to line of sight distances
    public float adjustSpeed = 1f;
    /// <summary>
    /// Targets and direction are written by SetLOSAdjust. Direction is +1 to grow and -1 to shrink,
    /// chosen from the inner distance only.
    /// </summary>
    public float targetInnerDist;
    public float targetOuterDist;
    public float adjustDirection;
    /// <summary>
    /// This is the outer distance divided by the inner distance at Awake. The outer range moves
    /// this many times faster, so the two keep their proportion.
    /// </summary>
    private float outerToInnerRatio;

    public bool adjustLOS { get; set; }
    public bool disableHearing = false;

    private float originalInnerDist;
    private float originalOuterDist;

    [SerializeField]
    private bool activateOnAwake = false;

    // shortcut properties
    public float InnerDist
    {
        get { return losCameras[0].farClipPlane; }
        set { losCameras[0].farClipPlane = value; }
    }
    public float OuterDist
    {
        get { return losCameras[1].farClipPlane; }
        set { losCameras[1].farClipPlane = value; }
    }

    private void Awake()
    {
        // InnerDist, OuterDist and the adjust methods read losCameras, which is filled here.
        if (activateOnAwake)
        {
            ActivateLOSCone();
            DeactivateLOSHider();
        }
        // Each source's camera is added in list order. Index 0 must be the inner source and index
        // 1 the outer source.
        for (int i = 0; i < sources.Count; i++) losCameras.Add(sources[i].SourceCamera);

        if (sources.Count > 0)
        {
            originalInnerDist = sources[0].SourceCamera.farClipPlane;
            originalOuterDist = sources[1].SourceCamera.farClipPlane;
            outerToInnerRatio = originalOuterDist / originalInnerDist;
        }
    }

    private void Update()
    {
        AdjustLOSOverTime();
    }

    /* USE THIS TO ANIMATE THE LOS CONE CHANGES*/
    public void SetLOSAdjust(float targetInnerDist, float targetOuterDist, float adjustSpeed)
    {
        this.targetInnerDist = targetInnerDist;
        this.targetOuterDist = targetOuterDist;
        // Only the inner distance decides the direction. If the inner target equals the current
        // value, the direction is +1.
        this.adjustDirection = (this.targetInnerDist < InnerDist) ? -1 : 1;
        this.adjustSpeed = adjustSpeed;

    }

    public void AdjustLOSOverTime()
    {
        if (!adjustLOS)
            return;

        // Example: inner 10, outer 20 gives a ratio of 2. With speed 1, direction +1 and deltaTime
        // 0.5, inner becomes 10.5 and outer becomes 21.
        InnerDist += adjustSpeed * adjustDirection * Time.deltaTime;
        OuterDist += adjustSpeed * adjustDirection * Time.deltaTime * outerToInnerRatio;

        /* LIMIT by target*/
        if (adjustDirection > 0)
        {
            if (InnerDist >= targetInnerDist)
            {
                InnerDist = targetInnerDist;
            }
            if (OuterDist >= targetOuterDist)
            {
                OuterDist = targetOuterDist;
            }
        }
        else
        {
            if (InnerDist <= targetInnerDist)
            {
                InnerDist = targetInnerDist;
            }
            if (OuterDist <= targetOuterDist)
            {
                OuterDist = targetOuterDist;
            }
        }
    }

    public void ResetLOSDist()
    {
        if (InnerDist != originalInnerDist)
            InnerDist = originalInnerDist;
        if (OuterDist != originalOuterDist)
            OuterDist = originalOuterDist;
    }

    public bool GetDistanceBasedVisibilityActive()
    {
        // Only the second source is read, while the setter below writes both sources the same
        // value.
        return sources[1].UseDistanceBasedVisibility;
    }

    public void SetDistanceBasedVisibilityActive(bool active)
    {
        sources[0].UseDistanceBasedVisibility = active;
        sources[1].UseDistanceBasedVisibility = active;
    }

    public void ActivateLOSCone()
    {
        if (!active)
            return;

        for (int i = 0; i < sources.Count; i++)
        {
            sources[i].enabled = true;
        }
    }
    public void DeactivateLOSCone()
    {
        if (!active)
            return;

        for (int i = 0; i < sources.Count; i++)
        {
            sources[i].enabled = false;

        }

    }


    public void ActivateLOSHider()
    {
        if (!active)
            return;

        for (int i = 0; i < hiders.Count; i++)
        {
            hiders[i].enabled = true;
        }
    }
    public void DeactivateLOSHider()
    {
        if (!active)
            return;

        for (int i = 0; i < hiders.Count; i++)
        {
            hiders[i].enabled = false;
        }
    }

    public void SetInvisibility(bool invisible)
    {
        if (!active)
            return;
            
        for (int i = 0; i < hiders.Count; i++)
        {
            hiders[i].ForceInvisibility = invisible;
        }

    }



    /// <summary>
    /// When disabling, the cone is turned off while active is still true, because DeactivateLOSCone
    /// returns early once active is false. When enabling, active is set first so ActivateLOSCone is
    /// not blocked.
    /// </summary>
    public void SetActive(bool val, bool isPrimary)
    {
        if (!val)
        {
            if (isPrimary)
                DeactivateLOSCone();

        }

        active = val;

        if (val)
        {
            if (isPrimary)
                ActivateLOSCone();
        }
    }
}
