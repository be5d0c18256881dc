/*
 * Plays a two-phase teleport effect on this camera. Init reads lens distortion and color grading
 * from the origin and destination profiles and starts Run. Run first ramps the origin LUT
 * contribution and both distortions toward distorationAmount, then raises readyToTeleport. Next it
 * renders one frame into a screen-sized texture shown on rend, enables portalCam and drives
 * _SliceAmount from burnRate while easing the destination distortion back. Finally it resets every
 * setting it touched and sets isDone. Callers poll ReadyToTeleport and IsTransitionDone, and
 * OnDestroy resets the settings if the object goes away mid-transition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(Camera), typeof(PostProcessLayer))]
public class TeleportTransition : MonoBehaviour
{
    public AnimationCurve burnRate;
    public float distorationEffectTime = 1f;
    public float distorationAmount = -35f;
    public Camera portalCam;
    public MeshRenderer rend;

    RenderTexture rt;
    bool isDone;
    bool readyToTeleport;
    LensDistortion originLd;
    ColorGrading originCg;
    LensDistortion destLd;

    public void Init(PostProcessProfile originProfile, PostProcessProfile destProfile) 
    { 
        isDone = false;
        readyToTeleport = false;
        if (originProfile)
            originLd = originProfile.GetSetting<LensDistortion>();
        if (originProfile)
            originCg = originProfile.GetSetting<ColorGrading>();
        if (destProfile)
            destLd = destProfile.GetSetting<LensDistortion>();

        StartCoroutine(Run(originProfile, destProfile));
    }
    public bool ReadyToTeleport()
    {
        return readyToTeleport;
    }
    public bool IsTransitionDone()
    {
        return isDone;
    }

    IEnumerator Run(PostProcessProfile originProfile, PostProcessProfile destProfile)
    {
        var t = 0f;
        while (t < distorationEffectTime)
        {
            // Clamping makes the last step land exactly on full strength. For example, duration 1
            // and amount -35 end the loop at intensity -35 with LUT contribution 1.
            t = Mathf.Min(t + Time.deltaTime, distorationEffectTime);
            if (originCg)
                originCg.ldrLutContribution.value = t / distorationEffectTime;
            if (originLd)
                originLd.intensity.value = t * distorationAmount / distorationEffectTime;
            if (destLd)
                destLd.intensity.value = t * distorationAmount / distorationEffectTime;
            yield return null;
        }
        readyToTeleport = true;

        var cam = GetComponent<Camera>();
        if (rt == null)
        {
            // The texture is created once, at the screen size of that moment, and reused by later
            // transitions.
            rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        }
        RenderTexture.active = rt;
        cam.targetTexture = rt;
        var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
        // This is the only render into rt, because targetTexture is cleared right after. The view
        // is frozen as it was at teleport time, and that still image is what burns away on rend.
        cam.Render();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        tex.Apply();
        Destroy(tex);
        cam.targetTexture = null;
        RenderTexture.active = null;

        rend.material.mainTexture = rt;
        portalCam.enabled = true;
        var curTime = 0f;
        // burnRate needs at least one key, since its last key time sets the burn length. For
        // example, a last key at 2 gives about two seconds, during which the destination
        // distortion goes from distorationAmount back toward 0.
        var targetEndTime = burnRate[burnRate.length - 1].time;
        while (curTime <= targetEndTime)
        {
            rend.material.SetFloat("_SliceAmount", Mathf.Clamp01(burnRate.Evaluate(curTime)));
            curTime += Time.deltaTime;
            if (destLd)
                destLd.intensity.value = (targetEndTime - curTime) * distorationAmount / targetEndTime;

            yield return null;
        }

        // Zeroing these values leaves both profiles with no leftover distortion or LUT
        // contribution once the transition is done.
        if (originCg)
            originCg.ldrLutContribution.value = 0f;
        if (originLd)
            originLd.intensity.value = 0f;
        if (destLd)
            destLd.intensity.value = 0f;

        rend.material.SetFloat("_SliceAmount", 0f);
        rend.material.mainTexture = null;
        portalCam.enabled = false;
        isDone = true;
    }

    private void OnDestroy()
    {
        if (originCg)
            originCg.ldrLutContribution.value = 0f;
        if (originLd)
            originLd.intensity.value = 0f;

        if (destLd)
            destLd.intensity.value = 0f;
    }
}
