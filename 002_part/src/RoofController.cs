/*
 * Switches a roof between shown and hidden by setting an animator bool, the shadow mode of its
 * mesh renderers, and the active state of listed objects and colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoofController : MonoBehaviour
{
    [SerializeField]
    protected List<MeshRenderer> meshRenderers = new List<MeshRenderer>();

    public Collider[] colliders;

    public GameObject[] gameObjects;

    private bool init = false;
    private Animator animator;
    private bool hasAnimator = false;

    private int _show;

    [HideInInspector]
    public FadeType fadeType;

    public void Initialize()
    {
        // A repeat call is a no-op. The first call caches the animator and the hash of the Show
        // parameter and activates this GameObject.
        if (init)
            return;

        animator = GetComponent<Animator>();
        hasAnimator = animator != null;

        _show = Animator.StringToHash("Show");
        gameObject.SetActive(true);
        init = true;
    }

    public void Fade(FadeType fade)
    {
        // Calls made before Initialize are ignored.
        if (!init)
            return;

        fadeType = fade;
        // FadeType.Out means the roof is shown, and FadeType.In means it is hidden.
        bool show = (fade == FadeType.Out);

        if (hasAnimator)
            animator.SetBool(_show, show);


        for (int i = 0; i < meshRenderers.Count; i++)
        {
            // Hidden roof meshes switch to ShadowsOnly, so they stop drawing but still cast
            // shadows into the room.
            meshRenderers[i].shadowCastingMode = show ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        }

        if (gameObjects != null && gameObjects.Length > 0)
            for (int i = 0; i < gameObjects.Length; i++)
            {
                gameObjects[i].SetActive(show);
            }

        if (colliders != null && colliders.Length > 0)
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = show;
            }
    }
}
