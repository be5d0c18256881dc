using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Very simple HUD FPS.
/// </summary>
public class HUDFPS : MonoBehaviour {
    // Update interval.
    public float updateInterval = 0.5f;

    // Accumulator. Helps calculate frame timings.
    private float accum;

    // Frames. Helps calculate frame timings.
    private int frames;

    // Time. Helps calculate frame timings.
    private float timeleft;

    // Reference to the text object.
    [SerializeField]
    private Text text;

    void Start() {
        timeleft = updateInterval;
    }

    void Update() {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;

        ++frames;

        // Interval ended - update GUI text and start new interval
        if(timeleft <= 0.0) {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            text.text = System.String.Format("{0:F2} FPS", fps);

            if(fps < 10) {
                text.color = Color.red;
            } else if(fps < 30) {
                text.color = Color.yellow;
            } else {
                text.color = Color.green;
            }
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
