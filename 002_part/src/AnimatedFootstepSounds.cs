/*
 * Plays footsteps for animation-driven characters. Entering a trigger records that collider as the
 * current surface unless it is tagged Reverb, and leaving that same collider clears it. Each
 * footstep then plays the sounds matching the current surface, or the default group when no
 * surface is set.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using DarkTonic.MasterAudio;

public class AnimatedFootstepSounds : FootstepSounds
{
    public FootstepGroup defaultFootstepGroup;
    [HideInInspector]
    public float minimumBlendWeight = 0.5f;

    private GameObject currentSurface;

    [SerializeField]
    protected bool debug;

    public void OnFootstepTriggered()
    {
        if (currentSurface != null)
        {
            PlaySoundsIfMatch(currentSurface);
        }
        else
        {
            PlayFootstepGroup(defaultFootstepGroup);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // Surfaces are tracked only in OnTriggerEnter mode, and Reverb-tagged volumes are skipped
        // so they never replace the surface being walked on.
        if (footstepEvent != FootstepTriggerMode.OnTriggerEnter) { return; }
        if (other != null && other.gameObject.CompareTag("Reverb")) { return; }
        currentSurface = other.gameObject;

        if (other != null && debug)
        {
            Debug.Log(transform.parent.name + "'s Footsteps: Entering " + other.name);
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        // Only the collider entered last is cleared here, so leaving an earlier one keeps the
        // current surface.
        if (currentSurface == other.gameObject)
        {
            currentSurface = null;
        }
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
    }

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        base.OnCollisionEnter2D(collision);
    }
}
