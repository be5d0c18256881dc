/*
 * Sets the mouse cursor, through the cursor controller on the object tagged "GameManager", while
 * the pointer hovers this object, with the shape chosen by type. The cursor is reset on pointer
 * exit, on select, on release and on disable. Interactability comes from a Selectable on the same
 * object when there is one, and from the object's own flag otherwise. Start needs the tagged
 * object to exist and to carry a GameManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_HoverButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectable {
	[SerializeField] private HoverButtonCursor type;

	public UnityAction onPointerEnter, onPointerExit;

	protected Selectable selectable;
	protected bool isInteractable = true;
	private CursorController cc;
	/// <summary>
	/// Records that this object changed the cursor, so a reset still happens if the object has
	/// since become non-interactable.
	/// </summary>
	bool cursorChangedBythisObject = false;

	// Use this for initialization
	void Start () {
		selectable = GetComponent<Selectable> ();
		if (selectable)
			SetInteractable (selectable.interactable);
		cc = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ().cursorController;
	}

	/// <summary>
	/// Finds the Selectable lazily, so the property works even before Start has run.
	/// </summary>
	public bool IsInteractable {
		get {
			if (selectable == null)
				selectable = GetComponent<Selectable> ();
			if (selectable != null)
				return selectable.interactable;
			else
				return isInteractable;
		}
	}

	public void SetInteractable (bool interactable) {
		isInteractable = interactable;
		if (selectable)
			selectable.interactable = interactable;
	}

	public void OnPointerEnter (PointerEventData eventData) {
		if (onPointerEnter != null)
			onPointerEnter ();
		UpdateCursor ();
	}

	public void OnPointerExit (PointerEventData eventData) {
		if (onPointerExit != null)
			onPointerExit ();
		ResetCursor ();
	}

	public void OnHoverEnter () {
		UpdateCursor ();
	}

	public void OnHoverExit () {
		ResetCursor ();
	}

	public void OnSelect (InteractionType type) {
		ResetCursor ();
	}

	public void OnRelease () {
		ResetCursor ();
	}

	public SelectableData GetSelectableData () {
		return new SelectableData ();
	}

	void UpdateCursor () {
		// The cursor is left alone when there is no controller or the object is not interactable.
		if (cc && IsInteractable) {
			cursorChangedBythisObject = true;
			switch (type) {
				case HoverButtonCursor.Default:
					cc.SetToDefualt ();
					break;
				case HoverButtonCursor.Point:
					cc.SetToPoint ();
					break;
				case HoverButtonCursor.Grab:
					cc.SetToGrab ();
					break;
				case HoverButtonCursor.Eye:
					cc.SetToEye ();
					break;
				case HoverButtonCursor.Speak:
					cc.SetToSpeak ();
					break;
			}
		}
	}

	void ResetCursor () {
		// The flag is cleared whether or not the reset ran.
		if (cc && (IsInteractable || cursorChangedBythisObject))
			cc.SetToDefualt ();
		cursorChangedBythisObject = false;
	}

	/// <summary>
	/// Restores the default cursor if this object was disabled while it had changed the cursor.
	/// </summary>
	void OnDisable () {
		if (cursorChangedBythisObject)
			ResetCursor ();
	}
}
