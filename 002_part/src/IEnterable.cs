using UnityEngine;

/// <summary>
/// A trigger that reacts when an actor's collider enters or leaves it.
/// </summary>
public interface IEnterable
{
    void OnEnter(GameObject go);
    void OnExit(GameObject go);
}
