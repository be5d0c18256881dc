/*
 * Sets a material's animation speed from how fast the game clock advanced this frame compared with
 * real frame time. The shader then follows the timeline, stopping when the clock stops and running
 * negative when it goes back.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class TimeBasedAnimatedMaterial : TimeBasedComponent
{
    public float deltaTimeMultiplier = 0.001f;
    [SerializeField]
    private bool debug;
    [SerializeField]
    private float baseSpeed = 5f;
    [SerializeField]
    private string materialProperty = "_AnimationSpeed";

    Material m;
    float prevTime;
    int speedPropertyId;

    void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so the speed set here
        // affects only this object.
        m = GetComponent<Renderer>().material;
        speedPropertyId = Shader.PropertyToID(materialProperty);
    }

    protected override void TimeUpdate(bool enable, float curTime)
    {
        // For example, base 5, multiplier 0.001 and a clock step of 60 in a 0.02 s frame give 5 ×
        // 0.001 × 3000 = 15.
        var newSpeed = baseSpeed * deltaTimeMultiplier * (curTime - prevTime) / Time.deltaTime;
        m.SetFloat(speedPropertyId, newSpeed);
        prevTime = curTime;

        if (debug)
        {
            Debug.Log("Delta is " + newSpeed);
        }
    }
}
