/*
 * Makes a skinned mesh blink by animating blend shape 0. The mesh waits out an interval, ramps the
 * weight from 0 up to 100 over blinkingDuration, ramps it back down, and then draws a new random
 * interval from the serialized range.
 */
using UnityEngine;

public class BlinkController : MonoBehaviour {

    SkinnedMeshRenderer skinnedMeshRenderer;

    float intervalTimer;
    /// <summary>
    /// Only the first blink uses this 2 second wait; every later wait comes from
    /// Random.Range(intervalMin, intervalMax).
    /// </summary>
    float intervalDuration = 2.0f;
    [SerializeField]
    float intervalMin = 3.0f;
    [SerializeField]
    float intervalMax = 10.0f;

    bool isBlinking;

    float blinkingDuration = 0.1f;
    bool isClosing;
    float blinkingTimer;
    // Use this for initialization
    void Start()
    {
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isBlinking)
        {
            intervalTimer += Time.deltaTime;
            if (intervalTimer >= intervalDuration)
            {
                intervalTimer = 0.0f;
                isBlinking = true;
                isClosing = true;
                // Returning here starts the closing ramp on the next frame instead of in the same
                // frame the timer fired.
                return;
            }
        }
        else
        {
            if (isClosing)
            {
                blinkingTimer += Time.deltaTime;
            }
            else
            {
                blinkingTimer -= Time.deltaTime;
            }
            // Example: with a duration of 0.1 and a timer of 0.05, the ratio is 0.5 and the weight
            // is 50. Mathf.Lerp clamps the ratio, so a timer that overshoots past 0.1 still gives
            // 100.
            float ratio = blinkingTimer / blinkingDuration;
            float blendShapeWeight = Mathf.Lerp(0f, 100f, ratio);
            skinnedMeshRenderer.SetBlendShapeWeight(0, blendShapeWeight);

            if(isClosing && blinkingTimer >= blinkingDuration)
            {
                isClosing = false;
                
            }else if(!isClosing && blinkingTimer <= 0)
            {
                isBlinking = false;
                intervalDuration = Random.Range(intervalMin, intervalMax);
            }
        }
    }
    

}
