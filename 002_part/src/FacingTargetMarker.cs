/*
 * A draggable marker for a waypoint's head-look or body-turn target, made of a ground marker plus
 * a height marker above it. Initialize links it to a WaypointController, caches its renderers and
 * colliders and colours both markers. SetPosition keeps the root on the ground plane and, when not
 * dragging, raises the height marker and resizes both colliders to the target's height. A drag
 * notifies the controller at its start and end, and at the end sends the combined position as
 * either the head-look or the body-turn target.
 */
using UnityEngine;

public class FacingTargetMarker : MonoBehaviour, ISelectable, IDraggable
{
    [SerializeField]
    public int index;
    [SerializeField]
    protected GameObject groundMarker;
    [SerializeField]
    protected GameObject targetMarker;

    WaypointController controller;
    MeshRenderer rend;
    MeshRenderer heightRenderer;
    BoxCollider positionCollider;
    SphereCollider heightCollider;
    /// <summary>
    /// Base colour, restored on hover exit after the red hover tint.
    /// </summary>
    private Color colour;
    private bool isHeadLook;
    private bool beingDragged;
    private Vector3 dragOffset;

    public bool SelectionAvailable { get; set; }

    public bool SelectionHeld { get; set; }

    public void Initialize(WaypointController controller, Color colour, bool isHeadLook)
    {
        this.controller = controller;
        GetComponentReferences();
        SelectionAvailable = true;
        this.isHeadLook = isHeadLook;
        this.colour = colour;
        ApplyColour(colour);
    }

    void GetComponentReferences()
    {
        rend = groundMarker.GetComponent<MeshRenderer>();
        positionCollider = GetComponent<BoxCollider>();
        heightCollider = GetComponentInChildren<SphereCollider>();
        // The height renderer is taken from the object carrying the child sphere collider.
        heightRenderer = heightCollider.GetComponent<MeshRenderer>();
    }

    public void SetCollisionEnabled(bool enabled)
    {
        heightCollider.enabled = enabled;
    }

    /// <summary>
    /// The drag offset keeps the grab point under the cursor; the root stays on the ground, while
    /// dragging only the root moves, and height follows when not dragging.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        pos -= dragOffset;
        transform.position = new Vector3(pos.x, 0, pos.z);
        if (beingDragged)
        {
            return;
        }
        AdjustTransforms(pos);
    }

    public void SetWaypointIndex(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// For pos.y = 2 the height marker and sphere sit at local y 2, and the box is centred at y 1
    /// with size (1, 2, 1), spanning ground to target. For pos.y = 0.05 the box height is clamped
    /// up to 0.1.
    /// </summary>
    void AdjustTransforms(Vector3 pos)
    {
        targetMarker.transform.localPosition = new Vector3(0, pos.y, 0);
        heightCollider.center = targetMarker.transform.localPosition;
        positionCollider.center = new Vector3(0, pos.y * 0.5f, 0);
        positionCollider.size = new Vector3(1, Mathf.Max(0.1f, pos.y), 1);
    }
    public void OnStartDrag(Vector3 hitPos)
    {
        controller.OnStartEdit();
        beingDragged = true;
        // The offset is measured from the root. For a hit at (3, 1.5, 4) with the root at (2, 0,
        // 4), the offset is (1, 1.5, 0), which SetPosition later subtracts.
        dragOffset = hitPos - transform.position;
    }

    public void OnEndDrag()
    {
        controller.OnEndEdit();
        // The height marker's local offset is added directly to the root's world position to give
        // the target.
        Vector3 pos = transform.position + targetMarker.transform.localPosition;
        dragOffset = Vector3.zero;
        if (isHeadLook)
        {
            controller.SetHeadLookPosition(pos);
        }
        else
        {
            controller.SetBodyTurnPosition(pos);
        }
        beingDragged = false;
    }

    public void OnHoverEnter()
    {
        ApplyColour(Color.red);
    }

    public void OnHoverExit()
    {
        ApplyColour(colour);
    }

    void ApplyColour(Color c)
    {
        // Both markers share one colour at all times.
        heightRenderer.material.color = rend.material.color = c;
    }

    public void OnSelect(InteractionType type) { }
    public void OnRelease() { }

    public SelectableData GetSelectableData()
    {
        return new SelectableData { id = this.name, actionMask = ActionType.Use };
    }
}
