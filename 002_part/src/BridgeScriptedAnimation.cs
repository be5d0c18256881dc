/*
 * Assembles a bridge by sliding its child pieces in from an offset, one after another. Initialize
 * stores each child's local position, shifts the child by offset and hides it. Play then starts a
 * coroutine that lerps every piece back toward its stored position each frame using speedCurve,
 * delays each piece by interval times its index, and shows each piece once its delayed time is
 * positive. Initialize must run before Play, because the coroutine reads the arrays it fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BridgeScriptedAnimation : MonoBehaviour
{
    [Tooltip("The offset at which the pieces will be initially placed from its original local position")]
    public Vector3 offset;

    [Tooltip("The time interval between each piece movement")]
    public float interval;

    public AnimationCurve speedCurve;
    
    Transform[] pieces;
    Vector3[] localPos;
    
    public void Initialize()
    {
        // Index 0 of GetComponentsInChildren is this object's own transform, so both loops start
        // at 1 and leave the root where it is.
        pieces = GetComponentsInChildren<Transform>();
        localPos = new Vector3[pieces.Length];

        //Data values stored in transforms determined by child index
        for(int i = 1; i < pieces.Length; i++)
        {
            localPos[i] = pieces[i].localPosition;

            pieces[i].localPosition += offset;
            pieces[i].gameObject.SetActive(false);
        }
    }

    public void Play()
    {
        StartCoroutine(PlayCoroutine());
    }

    IEnumerator PlayCoroutine()
    { 
        float time = speedCurve[0].time;
        // The end time is the last key time plus the delay of the final piece. Example: a curve
        // ending at 1s, an interval of 0.2 and 6 transforms give 1 + 0.2 * 5 = 2s.
        float timeFinale = speedCurve[speedCurve.length - 1].time + interval * (pieces.Length - 1);

        while (time <= timeFinale)
        {
            for (int i = 1; i < pieces.Length; i++)
            {
                pieces[i].localPosition = Vector3.Lerp(pieces[i].localPosition, localPos[i], speedCurve.Evaluate(time - (interval * i)) / speedCurve.Evaluate(speedCurve[speedCurve.length - 1].time));

                if (!pieces[i].gameObject.activeSelf && (time - (interval * i)) > 0)
                {
                    pieces[i].gameObject.SetActive(true);
                }
            }

            time += Time.deltaTime;
            yield return null;
        }
    }

}
