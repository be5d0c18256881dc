/*
 * Wraps one trigger volume of a room. It records which GameObjects are inside it and forwards each
 * enter and exit to its RoomController, with which it registers itself in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomTrigger : MonoBehaviour, IEnterable
{
    public List<GameObject> enteredObjects = new List<GameObject>();

    [SerializeField]
    private RoomController controller;

    private void Awake()
    {
        // Registering lets RoomController.OnExit check every trigger before dropping an actor. The
        // Contains check prevents duplicate entries.
        if (!controller.roomTriggers.Contains(this))
        {
            controller.roomTriggers.Add(this);
        }
        enteredObjects.Clear();
    }

    public void OnEnter(GameObject _go)
    {
        enteredObjects.Add(_go);

        if (controller != null)
        {
            controller.OnEnter(_go);
        }
    }

    public void OnExit(GameObject _go)
    {
        // Every copy of the object is removed, so repeated enters are all cleared by one exit.
        enteredObjects.RemoveAll(g => g == _go);

        if (controller != null)
        {
            controller.OnExit(_go);
        }
    }
}
