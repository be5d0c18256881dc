/*
 * Turns a reverb zone on when colliders enter its trigger, and off after deactivationDuration
 * seconds with no new entry.
 */
using UnityEngine;

public class ReverbTrigger : MonoBehaviour
{

	[SerializeField]
	private float deactivationDuration = 10;


	[SerializeField]
	private AudioReverbZone zone;

	private bool startDeactivating;
	private float deactivationTimer;

	void Awake()
	{
		// Replaces any serialized zone with the one found on this object.
		zone = GetComponent<AudioReverbZone>();
	}

	private void OnTriggerEnter(Collider other)
	{
		// Re-enabling waits 0.1 seconds. After an exit at 0, a re-entry at 4 resets the countdown
		// at 4.1; with no re-entry the zone turns off at 10.
		Invoke("ResetDeactivation", 0.1f);
	}

	private void OnTriggerExit(Collider other)
	{
		// prepare to deactivate if nothing enters in time
		startDeactivating = true;
		deactivationTimer = 0;
	}

	private void ResetDeactivation()
	{
		zone.enabled = true;
		deactivationTimer = 0;
		startDeactivating = false;
	}

	void Update()
	{
		if(startDeactivating)
		{
			deactivationTimer += Time.deltaTime;
			if(deactivationDuration <= deactivationTimer)
			{
				deactivationTimer = 0;
				startDeactivating = false;
				zone.enabled = false;
			}
		}
	}
}
