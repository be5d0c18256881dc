/*
 * Makes an object usable by the player as a teleporter. Using it starts a screen transition on the
 * main camera's TeleportTransition. Once that transition reports ready, it warps the player's
 * NavMeshAgent to the destination and invokes the teleport event. Hover toggles an outline
 * component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;

public class Teleporter : MonoBehaviour, ISelectable
{
    public PostProcessProfile originProfile;
    public PostProcessProfile destProfiler;

    [SerializeField]
    private string displayName;

    [SerializeField]
    private UnityEvent onTeleportEvent;

    /// <summary>
    /// This stays true from OnUse until AfterTeleport or OnExit, so repeated uses during a
    /// transition are ignored.
    /// </summary>
    public bool justUsed = false;

    private PlayerActor pa;
    [SerializeField]
    private Transform destination;

    protected cakeslice.Outline outlineRenderer;

    /// <summary>
    /// The TeleportTransition is looked up on Camera.main on the first teleport and reused
    /// afterwards.
    /// </summary>
    private TeleportTransition tt;

    public bool SelectionAvailable { get; set; }
    public bool SelectionHeld { get; set; }


    private void Awake()
    {
        SelectionAvailable = true;
        outlineRenderer = GetComponent<cakeslice.Outline>();
        if (string.IsNullOrEmpty(displayName))
            displayName = name;

        onTeleportEvent.Invoke();
    }

    public SelectableData GetSelectableData()
    {
        return new SelectableData()
        {
            id = name,
            displayName = displayName,
            actionMask = ActionType.Use
        };
    }

    public void OnSelect(InteractionType type)
    {
        return;
    }

    public void OnRelease()
    {
        return;
    }
    public void OnHoverEnter()
    {
        if (outlineRenderer)
        {
            outlineRenderer.enabled = true;
            outlineRenderer.eraseRenderer = false;
        }

    }

    public void OnHoverExit()
    {
        if (outlineRenderer)
        {
            outlineRenderer.enabled = false;
            outlineRenderer.eraseRenderer = true;
        }
    }

    public void OnUse(GameObject go)
    {
        // justUsed blocks use until the teleport has ended or OnExit clears it.
        if (justUsed)
            return;

        if (destination == null)
            return;

        justUsed = true;
        pa = go.GetComponent<PlayerActor>();
        StartCoroutine(Teleport());
    }

    private IEnumerator Teleport()
    {
        // Waiting for the end of the frame means the transition starts after this frame has
        // rendered.
        yield return new WaitForEndOfFrame();

        // initiate the sorry transition
        if (tt == null)
        {
            tt = Camera.main.GetComponent<TeleportTransition>();
        }

        tt.Init(originProfile, destProfiler);

        // The warp happens only once the transition reports it is ready, so the jump is hidden by
        // the transition effect.
        yield return new WaitUntil(() => tt.ReadyToTeleport());
        DoTeleport();
        AfterTeleport();
    }

    private void DoTeleport()
    {
        Vector3 dir = pa.transform.position - transform.position;

        // The destination plus dir.magnitude * dir.normalized equals the destination plus dir, so
        // the player keeps their offset from the teleporter. Example: standing 2 units east of it,
        // the player arrives 2 units east of the destination. Warp moves the agent itself instead
        // of just its transform.
        pa.GetComponent<NavMeshAgent>().Warp(destination.position + dir.magnitude * dir.normalized);
    }


    private void AfterTeleport()
    {
        onTeleportEvent.Invoke();
        pa = null;
        justUsed = false;
    }

    public void OnExit(GameObject go)
    {
        justUsed = false;
    }
}
