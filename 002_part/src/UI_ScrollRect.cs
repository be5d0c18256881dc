/*
 * ScrollRect that pans only with a middle-button drag and forwards drag and scroll input to
 * UnityEvents, while left and right drags are ignored entirely.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

[System.Serializable] public class Vector2Event : UnityEvent<Vector2> { }

public class UI_ScrollRect : ScrollRect
{
    public bool useCustomScrollEvent = false;
    public UnityEvent onDragStartEvent;
    public Vector2Event onDragEvent;
    public UnityEvent onDragEndEvent;
    public Vector2Event onScrollEvent;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle)
        {
            // ScrollRect's own drag handling responds only to the left button, so the
            // middle-button event is relabelled before it is passed to the base.
            eventData.button = PointerEventData.InputButton.Left;
            base.OnBeginDrag(eventData);
            onDragStartEvent.Invoke();
        }
    }
    
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnEndDrag(eventData);
            onDragEndEvent.Invoke();
            // Fires the MasterAudio custom event at this transform each time a middle-button drag
            // ends.
            MasterAudio.FireCustomEvent("KnowledgeTab_Click", this.GetComponent<Transform>(), true);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnDrag(eventData);
            // Listeners receive the pointer movement reported for this drag event.
            onDragEvent.Invoke(eventData.delta);
        }
    }
    
    public override void OnScroll(PointerEventData data)
    {
        // Wheel input with a zero delta is neither applied nor reported.
        if (data.IsScrolling())
        {
            base.OnScroll(data);
            onScrollEvent.Invoke(data.scrollDelta);
        }
    }
}
