/*
 * A TextMeshPro input field that keeps one static InUse flag for all instances. The flag is set on
 * select and cleared on deselect or submit, so it reflects the last such event from any field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_InputField : TMP_InputField {
	public static bool InUse = false;
	public RectTransform rectTransform;

	protected override void Awake () {
		base.Awake ();
		rectTransform = GetComponent<RectTransform> ();
	}

	public override void OnSelect (BaseEventData eventData) {
		base.OnSelect (eventData);
		InUse = true;
		Debug.Log ("UI_InputField: InUse - " + InUse);
	}

	public override void OnDeselect (BaseEventData eventData) {
		base.OnDeselect (eventData);
		InUse = false;
		Debug.Log ("UI_InputField: InUse - " + InUse);
	}
	
	public override void OnSubmit (BaseEventData eventData) {
		base.OnSubmit (eventData);
		InUse = false;
		Debug.Log ("UI_InputField: InUse - " + InUse);
	}
}
