/*
 * A TextMeshPro dropdown that raises an extra onSubmit event after the base submit, and raises
 * onValueChanged again with the current value whenever it loses selection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_Dropdown : TMP_Dropdown {

	public UnityEvent onSubmit;
	
	public override void OnSubmit (BaseEventData eventData) {
		Debug.Log (name + ": Triggering submit");
		base.OnSubmit (eventData);
		onSubmit.Invoke ();
	}

	public override void OnDeselect (BaseEventData eventData) {
		base.OnDeselect (eventData);
		onValueChanged.Invoke (value);
	}
}
