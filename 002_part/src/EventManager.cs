/*
 * Runs queued callbacks one at a time, in order. The Add methods insert an event at the front or
 * back of a linked list, and Update starts the first one whenever none is in progress. An
 * Immediate event ends when its action returns, a Timed event ends after its delay, and a
 * WaitForCompletion event holds the queue until OnEventCompleted is called with its id. Nothing
 * runs before Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    private LinkedList<EventData> eventList = new LinkedList<EventData>();

    private EventData activeEvent;
    /// <summary>
    /// Set by Initialize. Until then, Update ignores the list.
    /// </summary>
    private bool init;
    /// <summary>
    /// True from the start of an event until it ends. While true, Update starts no other event.
    /// </summary>
    private bool processingEvent;

    public void Initialize(GameManager gm)
    {
        init = true;
    }

    void Update()
    {
        if (!init) return;

        if (eventList.Count > 0 && !processingEvent)
        {
            ExecuteEvent();
        }
    }

    public void AddImmediateEvent(string id, UnityAction action, EventInsertionType insertion = EventInsertionType.Last)
    {
        AddEvent(id, action, EventTerminationType.Immediate, insertion);
    }

    public void AddTimedEvent(string id, UnityAction action, float delayAmount, EventInsertionType insertion = EventInsertionType.Last)
    {
        AddEvent(id, action, EventTerminationType.Timed, insertion, delayAmount);
    }

    public void AddManuallyCompletedEvent(string id, UnityAction action, EventInsertionType insertion = EventInsertionType.Last)
    {
        AddEvent(id, action, EventTerminationType.WaitForCompletion, insertion);
    }

    private void AddEvent(string id, UnityAction action, EventTerminationType type, EventInsertionType insertion, float delayAmount=0.0f)
    {
        EventData data = new EventData(id, action, type, delayAmount);

        // First places the event ahead of everything waiting, but does not interrupt the event
        // already running.
        if (insertion == EventInsertionType.First)
        {
            eventList.AddFirst(data);
        }
        else
        {
            eventList.AddLast(data);
        }
    }

    /// <summary>
    /// Does not check processingEvent, so a direct call starts the next event even while another is
    /// still running.
    /// </summary>
    public void ExecuteEvent()
    {
        if (eventList.Count == 0) return;

        processingEvent = true;

        EventData eData = eventList.First.Value;
        eventList.RemoveFirst();

        activeEvent = eData;

        switch (eData.terminationType)
        {
            case EventTerminationType.Immediate:
                eData.action();
                processingEvent = false;
                break;
            case EventTerminationType.Timed:
                StartCoroutine(ExecuteActionThenWaitFixedTime(eData.action, eData.delay));
                break;
            case EventTerminationType.WaitForCompletion:
                eData.action();
                break;
        }
    }

    /// <summary>
    /// The action runs synchronously before the wait. WaitForSeconds counts scaled game time.
    /// </summary>
    public IEnumerator ExecuteActionThenWaitFixedTime(UnityAction action, float delay)
    {
        action();

        yield return new WaitForSeconds(delay);

        processingEvent = false;
    }

    /// <summary>
    /// Only the active event's id ends it. A different id is ignored, and a WaitForCompletion event
    /// keeps holding the queue.
    /// </summary>
    public void OnEventCompleted(string id)
    {
        if (activeEvent.id == id)
        {
            processingEvent = false;
        }
    }
}
