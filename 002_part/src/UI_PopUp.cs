/*
 * Animator-driven popup that sets the "Show" bool on OnShow and clears it on OnHide, with guards
 * against repeats and an option to allow only one show.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class UI_PopUp : MonoBehaviour
{
    [SerializeField] protected bool showOnce;

    protected bool alreadyShown = false;
    protected bool isShowing = false;
    protected CanvasGroup cg;
    protected Animator animator;

    public void Init()
    {
        if (cg == null)
        {
            cg = GetComponent<CanvasGroup>();
        }
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        // OnHide returns early unless isShowing is set, so on a fresh popup this call changes
        // nothing.
        OnHide();
    }

    public void OnShow()
    {
        if (isShowing) { return; }
        if (showOnce && alreadyShown) { return; }
        if (cg == null) { return; }
        isShowing = true;
        // These flags are set even when the animator's GameObject is inactive, so a showOnce popup
        // can count as shown without animating.
        alreadyShown = true;
        if (animator.gameObject.activeSelf)
        {
            animator.SetBool("Show", true);
        }
    }

    public void OnHide()
    {
        if (!isShowing) { return; }
        if (cg == null) { return; }
        if (animator.gameObject.activeSelf)
        {
            animator.SetBool("Show", false);
        }
        isShowing = false;
    }
}
