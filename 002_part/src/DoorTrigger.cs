/*
 * Forwards enter and exit events from a trigger volume to a Door, which Awake looks up among the
 * parents when none is assigned.
 */
using UnityEngine;

public class DoorTrigger : MonoBehaviour, IEnterable
{
    [SerializeField]
    Door door;

    void Awake()
    {
        if (door == null)
        {
            door = GetComponentInParent<Door>();
        }
    }

    public void OnEnter(GameObject go)
    {
        door.OnEnter(go);
    }

    public void OnExit(GameObject go)
    {
        door.OnExit(go);
    }
}
