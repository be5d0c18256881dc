/*
 * Spans two neighbouring waypoints with a box collider so the path can be clicked between points;
 * hovering shows an insert preview at the nearest point on the line and clicking inserts a
 * waypoint there. The controller reuses segments and calls SetSegment on every refresh.
 */
using Chronosight;
using UnityEngine;

public class WaypointSegment : MonoBehaviour, IPointSelectable
{
    private BoxCollider col;
    private WaypointController controller;
    private Vector3 start, end;
    private int startIndex, endIndex;

    public void Initialize(WaypointController controller)
    {
        this.controller = controller;
    }

    public void SetSegment(Vector3 start, Vector3 end, int startIndex, int endIndex)
    {
        if (col == null) col = GetComponent<BoxCollider>();
        this.start = start;
        this.end = end;

        this.startIndex = startIndex;
        this.endIndex = endIndex;

        transform.position = start;

        Vector3 vec = end - start;

        // The object sits at start facing end, so the box is centred halfway along local z and
        // shortened by 0.2, at least 0.1; a 3-unit span gives length 2.8 centred at 1.5.
        col.center = new Vector3(0, 0, vec.magnitude * .5f);
        float z = Mathf.Max(vec.magnitude - 0.2f, 0.1f);
        col.size = new Vector3(0.3f, 0.1f, z);

        transform.LookAt(end);
    }

    public void OnPointSelect(Vector3 point)
    {
        Debug.Log("Selected a point on collider: " + point);
        Vector3 insertPoint = Util.ClosestPointOnLine(start, end, point);
        controller.InsertWaypoint(insertPoint, startIndex, endIndex);
    }

    public void OnPointHoverEnter(Vector3 point)
    {
        Vector3 showWaypointPos = Util.ClosestPointOnLine(start, end, point);
        controller.OnShowWaypointInsert(showWaypointPos);
        controller.OnStartEdit();
    }

    public void OnPointHoverExit()
    {
        controller.OnHideWaypointInsert();
        controller.OnEndEdit();
    }

    public void SetCollisionEnabled(bool enabled)
    {
        col.enabled = enabled;
    }
}
