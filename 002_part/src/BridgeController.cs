/*
 * Keeps a bridge's walkable path collider hidden and inactive until its extend animation has
 * finished. Initialize stores the room controller, finds the collider and animator among the
 * children if they are not assigned, and hides the collider. UpdateExtensionState fires the
 * "Extend" trigger only while extended is set, and OnAnimationFinished switches the path collider
 * on.
 */
using UnityEngine;

public class BridgeController : MonoBehaviour {

    [SerializeField] protected Collider pathCollider;
    [SerializeField] protected Animator animator;

    public bool extended;
    private RoomController rc;

    public void Initialize(RoomController rc)
    {
        this.rc = rc;
        if (this.rc == null)
        {
            Debug.LogError(name + ": no room controller assigned!");
        }

        if (pathCollider == null)
        {
            pathCollider = GetComponentInChildren<Collider>();
        }

        if (pathCollider == null)
        {
            Debug.LogError(rc.name + ": Bridge Path collider is null!");
        }
        else
        {
            // The path is made both invisible and non-colliding here; only OnAnimationFinished
            // reactivates it, and its renderer stays off.
            pathCollider.GetComponent<Renderer>().enabled = false;
            pathCollider.gameObject.SetActive(false);
        }

        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }

        if (animator == null)
        {
            Debug.LogError(rc.name + ": Bridge animator is null!");
        }
    }

    public void UpdateExtensionState()
    {
        // With extended false nothing plays, so the path stays inactive.
        if (extended)
        {
            PlayExtensionAnim();
        }
    }

    void PlayExtensionAnim()
    {
        animator.SetTrigger("Extend");
    }

    public void OnAnimationFinished()
    {
        pathCollider.gameObject.SetActive(true);
    }
}
