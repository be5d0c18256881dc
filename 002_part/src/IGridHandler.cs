using UnityEngine;

/// <summary>
/// A panel that lays elements on a grid; line renderers route around occupied cells.
/// </summary>
public interface IGridHandler
{
    float GetGridUnit();
    bool PosOccupied(Vector2 pos);
}
