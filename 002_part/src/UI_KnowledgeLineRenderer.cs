/*
 * Draws a grid-aligned line between two knowledge nodes. It remembers the nodes so the line can be
 * redrawn after they move. Pathfind walks from start to end in alternating X and Y sweeps,
 * stepping one grid unit at a time. Free cells become points, occupied cells end a sweep, and
 * detour flags shared through ref parameters pass between the two axes. Each sweep is capped at 20
 * steps and the outer loop at 10 rounds, so the search always stops; the end point is then
 * appended.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_KnowledgeLineRenderer : UI_LineRenderer
{
    public UI_Node pointA;
    public UI_Node pointB;

    /// <summary>
    /// Stores the endpoints for RedrawLine and draws between their anchored positions.
    /// </summary>
    public void DrawLine(string id, UI_Node pointA, UI_Node pointB)
    {
        this.pointA = pointA;
        this.pointB = pointB;
        base.DrawLine(id, pointA.rect.anchoredPosition, pointB.rect.anchoredPosition);
        this.ShowLine();
    }

    public void RedrawLine()
    {
        base.DrawLine(id, pointA.rect.anchoredPosition, pointB.rect.anchoredPosition);
        this.ShowLine();
    }

    public override void Pathfind(Vector2 startPos, Vector2 endPos)
    {
        base.Pathfind(startPos, endPos);

        Vector2 curPos = startPos;
        int count = 0;
        bool useChangedYAxis = false;
        bool useChangedXAxis = false;
        bool foundEndPoint = false;
        // Each round sweeps X first and then Y. For example, with a unit of 50 and no obstacles,
        // going from (0,0) to (200,100) adds (50,0), (100,0) and (150,0), then a key point at
        // (200,0). The Y sweep adds (200,50), reaches the end and stops.
        while (curPos != endPos && count < 10)
        {
            IterateOverDirection(false, endPos, ref curPos, ref foundEndPoint, ref useChangedXAxis, ref useChangedYAxis);
            if (foundEndPoint)
            {
                break;
            }
            // The flag order is swapped compared with the X call, so each sweep treats its own
            // axis's flag as detourThisAxis.
            IterateOverDirection(true, endPos, ref curPos, ref foundEndPoint, ref useChangedYAxis, ref useChangedXAxis);
            if (foundEndPoint)
            {
                break;
            }
            count++;
        }

        AddPoint(endPos, keyPoint: true);
    }

    /// <summary>
    /// Advances curPos along one axis toward endPos. It reports reaching the end through
    /// foundEndPoint, and it sets or clears detour flags so the other axis can react.
    /// </summary>
    protected void IterateOverDirection(bool useYAxis, Vector2 endPos, ref Vector2 curPos, ref bool foundEndPoint, ref bool detourThisAxis, ref bool detourOtherAxis)
    {
        bool exitCondition = false;
        int detourTriesCount = 0;
        bool onSameAxis = useYAxis ? curPos.y == endPos.y : curPos.x == endPos.x;
        bool alsoOnSameOtherAxis = useYAxis ? curPos.x == endPos.x : curPos.y == endPos.y;
        Vector2 gradient = endPos - curPos;

        float sectorUnit = grid.GetGridUnit();
        // The step takes the sign of the remaining distance on this axis, so a negative gap walks
        // backward.
        if (useYAxis && gradient.y < 0.0f || !useYAxis && gradient.x < 0.0f)
        {
            sectorUnit *= -1;
        }

        // A sweep continues while the axis is unaligned, or while a detour is pending on this
        // axis.
        while (!exitCondition && (detourThisAxis || !onSameAxis) && detourTriesCount < 20)
        {
            // current axis
            if (useYAxis)
            {
                curPos.y = Mathf.Round(curPos.y + sectorUnit);
                onSameAxis = curPos.y == endPos.y;
                alsoOnSameOtherAxis = curPos.x == endPos.x;
            }
            else
            {
                curPos.x = Mathf.Round(curPos.x + sectorUnit);
                onSameAxis = curPos.x == endPos.x;
                alsoOnSameOtherAxis = curPos.y == endPos.y;
            }

            if (curPos == endPos)
            {
                foundEndPoint = true;
                break;
            }

            // Occupied, move on this axis back one space and leave
            if (grid.PosOccupied(curPos))
            {
                // The blocked cell is already aligned on the other axis, so the other axis has to
                // detour around it.
                if (alsoOnSameOtherAxis)
                {
                    // other axis
                    detourOtherAxis = true;
                }

                if (useYAxis)
                {
                    // Steps back off the occupied cell. The cell reached becomes a key point
                    // below.
                    curPos.y -= sectorUnit;
                }
                else
                {
                    curPos.x -= sectorUnit;
                }
                exitCondition = true;
            }
            else if (!detourThisAxis & onSameAxis)
            { // Not occupied, but we are at a detour, exit! 
                exitCondition = true;
            }
            else if (detourThisAxis && !onSameAxis)
            { // Not occupied, but we are at a detour, exit! 
                // After a detour has moved off the aligned line, an existing point at this
                // position is removed so that it is not added twice.
                if (allPoints.Contains(curPos))
                {
                    // duplicate
                    Debug.Log("Duplicate point found at " + curPos);
                    RemovePoint(curPos);
                }

                if (keyPoints.Count > 2)
                {
                    // If the new position shares x or y with the second-to-last key point, the
                    // last key point is dropped.
                    if (curPos.x == keyPoints[keyPoints.Count - 2].x || curPos.y == keyPoints[keyPoints.Count - 2].y)
                    {
                        RemovePoint(keyPoints[keyPoints.Count - 1]);
                    }
                }

                exitCondition = true;
                detourThisAxis = false;
            }
            else
            {
                AddPoint(curPos);
            }
            detourTriesCount++;
        }

        if (exitCondition)
        {
            // Only a sweep that ended by a stop condition adds its position as a key point. A
            // sweep that reached the end or ran out of tries adds nothing, and Pathfind appends
            // the end point itself.
            AddPoint(curPos, keyPoint: true);
        }
    }
}
