/*
 * Draws a connector between two RectTransforms in a parent's local space. It keeps all three
 * transforms so RedrawLine can rebuild the line after they move. Pathfind adds a step-shaped path:
 * it drops below the start, moves sideways, then goes to the end. Nearly vertical lines go
 * straight to the end.
 */
using UnityEngine;

public class UI_ScheduleLineRenderer : UI_LineRenderer
{
    // Variables //
    // Static
    private const float X_MISALIGNMENT_TOLERANCE = 5;
    private const float Y_ADJUSTMENT_BEFORE_TURN = -25;
    // Non-Serialized
    RectTransform rectA, rectB;
    RectTransform lineParent;

    // Interface //
    public void DrawLine(string id, RectTransform rectA, RectTransform rectB, RectTransform lineParent) {
        this.rectA = rectA;
        this.rectB = rectB;
        this.lineParent = lineParent;
        if (rectA == null) {
            Debug.LogError("RectA is null!");
        }
        else if (rectB == null) {
            Debug.LogError("RectB is null!");
        }
        DrawLine(id, ConvertToLocal(rectA, lineParent), ConvertToLocal(rectB, lineParent));
    }
    public void RedrawLine() {
        // Does nothing until DrawLine has stored all three transforms.
        if (rectA != null && rectB != null && lineParent != null) {
            Vector2 triggerPos = ConvertToLocal(rectA, lineParent);
            Vector2 targetPos = ConvertToLocal(rectB, lineParent);
            DrawLine(id, triggerPos, targetPos);
        }
    }
    private Vector2 ConvertToLocal(RectTransform target, RectTransform parent) {
        Vector2 localPt;
        // A null camera makes both conversions treat the canvas as Screen Space Overlay.
        Vector2 screenPt = RectTransformUtility.WorldToScreenPoint(null, target.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPt, null, out localPt);

        return localPt;
    }

    // Pathfinding //
    public override void Pathfind(Vector2 startPos, Vector2 endPos) {
        base.Pathfind(startPos, endPos);

        Vector2 posDist = endPos - startPos;

        // Example: start (0,0) and end (30,-100) give dx 30 ≥ 5, so the points are (0,-25),
        // (30,-25), then (30,-100). With dx 3, only the endpoint is added.
        if(Mathf.Abs(posDist.x) >= X_MISALIGNMENT_TOLERANCE) {
            // First Point //
            Vector2 newPoint = startPos;
            newPoint.y += Y_ADJUSTMENT_BEFORE_TURN;
            AddPoint(newPoint, true);

            // Second Point //
            newPoint.x += posDist.x;
            AddPoint(newPoint, true);
        }

        // Endpoint //
        AddPoint(endPos, true);
    }
}
