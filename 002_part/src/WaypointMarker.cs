/*
 * Represents one waypoint in the scene and passes player interaction back to its
 * WaypointController: dragging reports new positions through SetPosition, a secondary click
 * deletes its waypoint, and hovering tints it red. Normal markers are set up by Initialize with
 * their list index; the insert preview uses InitializePreview, which leaves it unselectable and
 * without collision.
 */
using Chronosight;
using UnityEngine;

public class WaypointMarker : MonoBehaviour, ISelectable, IDraggable, IDroppable
{
    private WaypointController controller;
    private MeshRenderer rend;
    private Collider col;
    /// <summary>
    /// Position in the controller's list, reassigned on every UpdateWaypoints so it stays right
    /// after inserts and deletes.
    /// </summary>
    private int index;

    private Color colour;

    public bool SelectionAvailable { get; set; }
    public bool SelectionHeld { get; set; }

    public void Initialize(WaypointController controller, int index, Color colour)
    {
        this.controller = controller;

        GetComponentReferences();

        // OnHoverExit restores this colour after the red hover tint.
        rend.material.color = this.colour = colour;
        this.index = index;

        SelectionAvailable = true;
    }
    public void InitializePreview(WaypointController controller, Color colour)
    {
        this.controller = controller;

        GetComponentReferences();

        rend.material.color = this.colour = colour;

        SetCollisionEnabled(false);

        SelectionAvailable = false;
    }

    private void GetComponentReferences()
    {
        rend = GetComponent<MeshRenderer>();
        col = GetComponent<Collider>();
    }

    public void SetCollisionEnabled(bool enabled)
    {
        col.enabled = enabled;
    }

    public void OnHoverEnter()
    {
        rend.material.color = Color.red;
    }

    public void OnHoverExit()
    {
        rend.material.color = colour;
    }

    public void OnSelect(InteractionType type)
    {
        // Only a secondary press deletes; the controller refuses when two points remain.
        if (type == InteractionType.Secondary)
        {
            controller.DeleteWaypoint(index);
        }
    }

    public void OnRelease()
    {

    }

    public SelectableData GetSelectableData()
    {
        var data = new SelectableData()
        {
            id = name,
            actionMask = ActionType.GetTestimony
        };

        return data;
    }

    public void OnStartDrag(Vector3 hitPos)
    {
        controller.OnStartEdit();
    }

    public void OnEndDrag()
    {
        controller.OnEndEdit();
    }

    public void SetPosition(Vector3 pos)
    {
        controller.OnWaypointMarkerChanged(index, pos);
    }

    public void OnDrop()
    {
        controller.OnEndEdit();
    }
}
