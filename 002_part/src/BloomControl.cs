/*
 * Sets the post-process bloom clamp each gameplay frame from the camera's zoom ratio, using the
 * Bloom setting cached in Awake.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(PostProcessVolume))]
public class BloomControl : MonoBehaviour {
    public CameraMovementController cmc;

    public float minBloomClamp;
    public float maxBloomClamp;

    Bloom bloom;

    void Awake() {
       bloom = GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>();
    }

    void Update() {
        if(GameManager.Mode != GameMode.Gameplay) {
            return;
        }

        if(cmc == null) {
            return;
        }

        // Calculate current bloom value based on the zoom ratio.
        float zoomRatio = cmc.GetZoomRatio();

        // Ratio 1 gives minBloomClamp and 0 gives maxBloomClamp; e.g. min 1, max 5, ratio 0.25
        // gives 4.
        bloom.clamp.value = minBloomClamp + ((1.0f - zoomRatio) * (maxBloomClamp - minBloomClamp));
    }
}
