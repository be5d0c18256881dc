/*
 * Shakes this object's own transform for defaultDuration seconds. OnScreenShakeStart starts a
 * coroutine that, each frame, sets the position to the rest position plus a random offset scaled
 * by shakeDecayGraph at the elapsed time, and puts the rest position back at the end. Reinitilize
 * cancels a running shake and restores the position. The routine handle and startPos are shared
 * between the methods so that a stop can undo the current offset.
 */
using System.Collections;
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    public float defaultDuration = 2f;
    protected Transform _transform;
    [SerializeField]
    protected AnimationCurve shakeDecayGraph;

    Coroutine screenShakeOverTimeRoutine;
    Vector3 startPos;
    
    public void OnScreenShakeStart()
    {
        if (_transform == null)
        {
            _transform = GetComponent<Transform>();
        }

        if (screenShakeOverTimeRoutine != null)
        {
            StopCoroutine(screenShakeOverTimeRoutine);
            _transform.position = startPos;
        }
        // Restarting stops any running shake and puts the object back first, so two routines never
        // fight over the position and the new one starts from the rest position.
        screenShakeOverTimeRoutine = StartCoroutine(ScreenShakeOverTime(defaultDuration));
    }
    /// <summary>
    /// This does not look up _transform. It only touches it while a routine is running, and a
    /// routine can only have started after OnScreenShakeStart set it.
    /// </summary>
    public void Reinitilize()
    {
        if (screenShakeOverTimeRoutine != null)
        {
            StopCoroutine(screenShakeOverTimeRoutine);
            _transform.position = startPos;
        }
        screenShakeOverTimeRoutine = null;
    }
    IEnumerator ScreenShakeOverTime(float duration)
    {
        if (_transform == null)
        {
            yield break;
        }

        var t = 0f;
        // The rest position is captured when the routine begins. Because a restart first puts the
        // object back, this captures the true rest position rather than a shaken one.
        startPos = _transform.position;
        while (t < duration)
        {
            Vector3 offset;
            if (GameManager.GamePaused)
            {
                _transform.position = startPos;
                offset = Vector3.zero;
            }
            else
            {
                // The curve is sampled in elapsed seconds, and insideUnitSphere has length at most
                // 1. For example, a curve value of 0.5 at t = 1 gives offsets of up to 0.5 units
                // in any direction.
                offset = Random.insideUnitSphere * shakeDecayGraph.Evaluate(t);
            }

            _transform.position = startPos + offset;
            t += Time.deltaTime;
            yield return null; // wait a frame
        }
        _transform.position = startPos;
        // Clearing the handle marks that no shake is running, so a later Reinitilize does not
        // reset the object to startPos.
        screenShakeOverTimeRoutine = null;
    }
}
