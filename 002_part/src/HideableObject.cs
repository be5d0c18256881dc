/*
 * Fades a child renderer's object out of view and back by cross-fading the alpha of a material
 * copy set to the Standard shader's Fade blend mode. Awake builds two copies of the renderer's
 * material: one left as it is, and one switched to alpha blending. OnPlayerObscured and
 * OnPlayerVisible swap in the transparent copy and start a Fade coroutine. When a fade back to
 * full opacity finishes, the opaque copy is restored. StopRoutines runs before every new fade, so
 * at most one fade coroutine runs at a time.
 */
using System.Collections;
using UnityEngine;

public class HideableObject : MonoBehaviour
{
    private Renderer r;
    private Material transparentMaterial;
    private Material standardMaterial;
    /// <summary>
    /// Fade progress gains deltaTime * fadeSpeed per frame, so at 6.0 a full fade takes about 1/6
    /// of a second.
    /// </summary>
    private float fadeSpeed = 6.0f;
    /// <summary>
    /// Each handle is kept so StopRoutines can cancel a running fade before the opposite one
    /// starts.
    /// </summary>
    private Coroutine fadeIn;
    private Coroutine fadeOut;

    private Color startColor;
    private Color endColor;

    /// <summary>
    /// These hold shader property IDs cached in Awake, so SetInt and SetFloat skip the string
    /// lookup on every call.
    /// </summary>
    private int _SrcBlend;
    private int _DstBlend;
    private int _ZWrite;
    private int _Mode;

    private void Awake()
    {
        _SrcBlend = Shader.PropertyToID("_SrcBlend");
        _DstBlend = Shader.PropertyToID("_DstBlend");
        _ZWrite = Shader.PropertyToID("_ZWrite");
        _Mode = Shader.PropertyToID("_Mode");

        // Only the first Renderer found in the children is faded. Reading r.material gives this
        // renderer its own instance, so shared materials on other objects are untouched.
        r = GetComponentInChildren<Renderer>();
        standardMaterial = new Material(r.material);
        transparentMaterial = new Material(standardMaterial);

        // Only transparentMaterial gets the alpha-blend settings. standardMaterial keeps the
        // original opaque setup so it can be restored after a fade-in.
        ChangeRenderMode(transparentMaterial, StandardShaderUtils.BlendMode.Fade);

        // Both endpoints keep the material's RGB and differ only in alpha (1 and 0), so a fade
        // changes transparency and never tint.
        startColor = new Color(transparentMaterial.color.r, transparentMaterial.color.g, transparentMaterial.color.b, 1.0f);
        endColor = new Color(transparentMaterial.color.r, transparentMaterial.color.g, transparentMaterial.color.b, 0.0f);
    }

    /// <summary>
    /// The loop yields before its first step, so the color first changes one frame after the start.
    /// Color.Lerp clamps t, so the last step lands exactly on b even when t passes 1. The
    /// completion action runs only if the coroutine is not stopped first.
    /// </summary>
    private IEnumerator Fade(Color a, Color b, float speed, UnityEngine.Events.UnityAction completeAction)
    {
        float t = 0.0f;

        while (t < 1.0f)
        {
            yield return null;
            t += Time.deltaTime * speed;

            transparentMaterial.color = Color.Lerp(a, b, t);
        }

        if (completeAction != null)
            completeAction.Invoke();
    }

    /// <summary>
    /// The fade always starts from full opacity, not from the current alpha, so cutting into a
    /// running fade-in jumps back to opaque.
    /// </summary>
    public void OnPlayerObscured()
    {
        StopRoutines();
        r.material = transparentMaterial;
        fadeOut = StartCoroutine(Fade(startColor, endColor, fadeSpeed, null));
    }

    public void OnPlayerVisible()
    {
        StopRoutines();
        r.material = transparentMaterial;
        // The callback puts the opaque material back only after alpha reaches 1. If
        // OnPlayerObscured stops this coroutine early, the callback never runs and the transparent
        // material stays on.
        fadeIn = StartCoroutine(Fade(endColor, startColor, fadeSpeed, () => { r.material = standardMaterial; }));

    }

    private void StopRoutines()
    {
        if (fadeIn != null)
        {
            StopCoroutine(fadeIn);
            fadeIn = null;
        }
        if (fadeOut != null)
        {
            StopCoroutine(fadeOut);
            fadeOut = null;
        }
    }

    /// <summary>
    /// This applies the Standard shader's blend factors, depth write, keywords and render queue for
    /// the chosen mode. Example: Fade uses SrcAlpha/OneMinusSrcAlpha blending with no depth write
    /// in queue 3000, while Opaque writes depth and sets the queue to -1 so the shader's own queue
    /// is used.
    /// </summary>
    private void ChangeRenderMode(Material standardShaderMaterial, StandardShaderUtils.BlendMode blendMode)
    {
        standardShaderMaterial.SetFloat(_Mode, (float)StandardShaderUtils.BlendMode.Fade);

        switch (blendMode)
        {
            case StandardShaderUtils.BlendMode.Opaque:
                standardShaderMaterial.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                standardShaderMaterial.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
                standardShaderMaterial.SetInt(_ZWrite, 1);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.renderQueue = -1;
                break;
            case StandardShaderUtils.BlendMode.Cutout:
                standardShaderMaterial.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                standardShaderMaterial.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
                standardShaderMaterial.SetInt(_ZWrite, 1);
                standardShaderMaterial.EnableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.renderQueue = 2450;
                break;
            case StandardShaderUtils.BlendMode.Fade:
                standardShaderMaterial.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                standardShaderMaterial.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                // Turning depth writes off lets objects behind a half-faded surface still draw
                // through it.
                standardShaderMaterial.SetInt(_ZWrite, 0);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.EnableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.renderQueue = 3000;
                break;
            case StandardShaderUtils.BlendMode.Transparent:
                standardShaderMaterial.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                standardShaderMaterial.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                standardShaderMaterial.SetInt(_ZWrite, 0);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.renderQueue = 3000;
                break;
        }
    }
}
