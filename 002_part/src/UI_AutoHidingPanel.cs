/*
 * A panel that hides itself delayTime seconds after each Show; showing it again restarts the
 * countdown.
 */
using UnityEngine;
using System.Collections;

public class UI_AutoHidingPanel : BasePanel {

	public float delayTime = 10;
	private Coroutine hideCoroutine;

	public override void Show () {
		base.Show ();
		if (hideCoroutine != null)
			StopCoroutine (hideCoroutine);
		hideCoroutine = StartCoroutine (HideAfterDelay (delayTime));
	}

	IEnumerator HideAfterDelay (float _delayTime) {
		// The wait uses real time, so it keeps counting while Time.timeScale is 0.
		yield return new WaitForSecondsRealtime (_delayTime);
		Hide ();
	}
}
