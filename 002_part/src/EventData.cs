/*
 * Serializable event record holding an ID, a UnityAction callback, a termination type and an
 * optional delay that defaults to zero.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class EventData
{
    public string id;
    public EventTerminationType terminationType;
    public UnityAction action;
    public float delay;

    public EventData(string id, UnityAction action, EventTerminationType type, float delay = 0)
    {
        this.id = id;
        terminationType = type;
        this.action = action;
        this.delay = delay;
    }
}
