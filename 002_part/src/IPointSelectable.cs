using UnityEngine;

/// <summary>
/// An object selected at a point on its surface (e.g. a waypoint segment).
/// </summary>
public interface IPointSelectable
{
    void OnPointSelect(Vector3 point);
    void OnPointHoverEnter(Vector3 point);
    void OnPointHoverExit();
}
