/*
 * Handles animation events by firing the MasterAudio custom event named in the event's string
 * parameter at this transform. It first returns early if the renderer is hidden and that check is
 * on, if a Chronos timeline is starting or ending, if the timeline time differs too much from the
 * event time, or if any listed bus is at or below threshold volume.
 */
using UnityEngine;
using Chronos;
using DarkTonic.MasterAudio;

public class AnimationEventTrigger : MonoBehaviour
{
	[SerializeField]
	protected string[] busNames;
	[SerializeField]
	protected float threshold;
	[SerializeField]
	protected bool debug;
	[SerializeField]
	protected bool useTimeDifferenceThreshold;
	[SerializeField]
	private float timeDifferenceThreshold = 0.1f;
	[SerializeField]
	private bool suppressTriggerIfNotRendered;

	private GroupBus[] buses;
	private Timeline timeline;
	private Renderer r;


	public void FireAnimationEvent(AnimationEvent animationEvent)
	{
		if (suppressTriggerIfNotRendered)
		{
			// The renderer is looked up on this object first, then in its children, and cached for
			// later events.
			if (r == null) { r = GetComponent<Renderer>(); }
			if (r == null) { r = GetComponentInChildren<Renderer>(); }
			if (!r.enabled) { return; }
		}

		if (timeline == null) { timeline = GetComponent<Timeline>(); }
		if (timeline == null) { timeline = GetComponentInParent<Timeline>(); }

		if (timeline != null)
		{
			if (timeline.IsStartingOrEnding)
			{
				if(debug)
				{
					Debug.Log(timeline.name + " suppressing animation event for reset");
				}
				return;
			}
			if (useTimeDifferenceThreshold)
			{
				// With the 0.1 default, an event at time 2.30 on a timeline at 2.45 differs by
				// 0.15 and is dropped.
				if (Mathf.Abs(timeline.time - animationEvent.time) > timeDifferenceThreshold)
				{
					if(debug)
					{
						Debug.Log(timeline.name + " suppressing animation event. Timeline's timestamp is too different than animation time!");
					}
					return;
				}
			}
			if (debug)
			{
				Debug.Log((transform.parent ? transform.parent.name + "/" : "") + gameObject.name + ": " + animationEvent.animatorClipInfo.clip.name + "  Triggering " + animationEvent.stringParameter +" sound. "+animationEvent.time+" vs "+timeline.time);
			}
		}
		

		if (busNames != null && busNames.Length > 0)
		{
			// Buses are resolved by name once and re-resolved only when the number of names
			// changes. Names that resolve to nothing are skipped in the volume check below.
			if(buses == null || buses.Length != busNames.Length)
			{
				buses = new GroupBus[busNames.Length];
				for (int i = 0; i < busNames.Length; i++)
				{
					buses[i] = MasterAudio.GrabBusByName(busNames[i]);
				}
			}
			for (int i = 0; i < buses.Length; i++)
			{
				if(buses[i] != null && buses[i].volume <= (threshold))
				{
					return;
				}	
			}
		}

		if (debug)
		{
			Debug.Log(name+" : triggering sound event " + animationEvent.stringParameter);
		}

		MasterAudio.FireCustomEvent(animationEvent.stringParameter, transform, true);
	}
}
