/*
 * Callbacks for dragging an object: start, with a hit position, and end.
 */
using UnityEngine;

public interface IDraggable
{
    void OnStartDrag(Vector3 hitPos);
    void OnEndDrag();
}
