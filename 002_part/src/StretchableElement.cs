/*
 * A horizontally resizable UI element that is dragged by a left or a right handle and pushes
 * against a neighbour. A drag start records the width and mouse position and moves the pivot to
 * the edge that stays fixed. If a neighbour is on the dragged side, it also records the gap to
 * that neighbour and the neighbour's size. While the drag lasts, Update turns the mouse x offset
 * into ApplySize calls, which clamp the width and shrink the neighbour once the gap is used up.
 * The drag end handlers put the pivots back on the left.
 */
using System.Collections.Generic;
using UnityEngine;

public class StretchableElement : MonoBehaviour {
	public const float DEFAULT_MIN_SIZE = 40;
	public float minSize = 35, maxSize = 400;
	public bool hasConstantSize;
	/// <summary>
	/// pivotY is read in Awake so that pivot switches change only x; gapSize is the space between
	/// the dragged edge and the neighbour's facing edge at drag start.
	/// </summary>
	protected float pivotY = 0.5f, gapSize;
	protected Vector3 adjustedScale = Vector3.one;
	protected List<RectTransform> scaleableRectTransforms = new List<RectTransform> ();
	protected RectTransform rect;
	protected bool isStretching;
	/// <summary>
	/// scaleVector.x is +1 for the right handle and -1 for the left, so moving the mouse away from
	/// the fixed edge always grows the element.
	/// </summary>
	protected Vector2 origSize, origNeighbourPos, origNeighbourSize, scaleVector, mouseDelta;
	protected Vector3 origMousePos;
	[SerializeField] protected StretchableElement prevNeighbour, nextNeighbour;
	[SerializeField] protected RectTransform leftStretchHandle, rightStretchHandle;
	
	void Awake () {
		rect = GetComponent<RectTransform> ();
		pivotY = rect.pivot.y;
	}

	public void AllowStretching (bool allow) {
		leftStretchHandle.gameObject.SetActive (allow);
		rightStretchHandle.gameObject.SetActive (allow);
	}

	public Vector2 GetStartPoint () {
		if (rect == null)
			rect = GetComponent<RectTransform> ();
		return rect.anchoredPosition;
	}

	public Vector2 GetEndPoint () {
		if (rect == null)
			rect = GetComponent<RectTransform> ();
		// This sum is the right edge only while the pivot x is 0.
		return new Vector2 (rect.anchoredPosition.x + rect.sizeDelta.x, rect.anchoredPosition.y);
	}

	public void AssignNeighbours (StretchableElement prevNeighbour, StretchableElement nextNeighbour) {
		this.prevNeighbour = prevNeighbour;
		this.nextNeighbour = nextNeighbour;
	}

	protected virtual void StoreDragStartState () {
		origSize = rect.sizeDelta;
		origMousePos = Input.mousePosition;
	}

	void StoreNeighbourDragState (StretchableElement neighbour) {
		origNeighbourPos = neighbour.rect.anchoredPosition;
		origNeighbourSize = neighbour.rect.sizeDelta;
	}

	public virtual void OnRightDragStart () {
		Debug.Log ("Right trigger active");
		StoreDragStartState ();
		OnSetPivotLeft ();
		if (nextNeighbour)	{
			// This is measured after this element's pivot was set left and before the neighbour's
			// pivot moves, so both edges are read with pivot x 0.
			gapSize = nextNeighbour.GetStartPoint().x - GetEndPoint ().x;
			Debug.Log (nextNeighbour.GetStartPoint().x + " - " + GetEndPoint ().x + " = " + gapSize);
			StoreNeighbourDragState (nextNeighbour);
			// With its pivot on the right, a narrower neighbour keeps its right edge and gives up
			// space on its left.
			nextNeighbour.OnSetPivotRight ();
			nextNeighbour.SetMinSize ();
			nextNeighbour.SetMaxSize ();
		}
		isStretching = true;
		scaleVector = Vector2.right;
		SetMinSize ();
		SetMaxSize ();
	}

	public virtual void OnRightDragEnd () {
		// This element's pivot is already left from the drag start; only the neighbour's pivot
		// needs restoring.
		if (nextNeighbour) {
			nextNeighbour.OnSetPivotLeft ();
			nextNeighbour.OnDragByNeighbourEnd ();
		}
		isStretching = false;
	}

	/// <summary>
	/// Empty hook for subclasses, called on a neighbour after a drag that resized it ends.
	/// </summary>
	protected virtual void OnDragByNeighbourEnd () {
		
	}

	public virtual void OnLeftDragStart () {
		Debug.Log ("Left trigger active");
		StoreDragStartState ();
		if (prevNeighbour)	{
			// Read before this element's pivot moves to the right, while GetStartPoint still gives
			// its left edge.
			gapSize = (GetStartPoint().x - prevNeighbour.GetEndPoint ().x);
			StoreNeighbourDragState (prevNeighbour);
			prevNeighbour.OnSetPivotLeft ();
			prevNeighbour.SetMinSize ();
			prevNeighbour.SetMaxSize ();
		}
		// A right pivot keeps the right edge fixed, so the width changes on the left side.
		OnSetPivotRight ();
		isStretching = true;
		scaleVector = Vector2.left;
		SetMinSize ();
		SetMaxSize ();
	}

	public virtual void OnLeftDragEnd () {
		// The previous neighbour's pivot stays left through the drag, so only this element needs
		// resetting.
		OnSetPivotLeft ();
		if (prevNeighbour != null)
			prevNeighbour.OnDragByNeighbourEnd ();
		isStretching = false;
	}

	void OnSetPivot (Vector2 pivot) {
		// Shifting anchoredPosition by width times the pivot change keeps the rect in place.
		// Example: width 100, pivot x 0, position 50, switched to pivot 1: change 1, new position
		// 150, and the left edge is still at 50.
		float change = pivot.x - rect.pivot.x;
		rect.pivot = pivot;
		rect.anchoredPosition += new Vector2 (rect.sizeDelta.x * change, 0);
	}

	public void OnSetPivotRight () {
		OnSetPivot (new Vector2 (1, pivotY));
	}

	public void OnSetPivotLeft () {
		OnSetPivot (new Vector2 (0, pivotY));
	}

	public virtual void AdjustElementsForZoomScale (float z) {
		// Counter-scales x so that listed children keep their width under a zoom; z 2 gives x
		// scale 0.5.
		adjustedScale = new Vector3 (1f / z, 1f, 1f);
		for (int a = 0; a < scaleableRectTransforms.Count; a++)
			scaleableRectTransforms[a].localScale = adjustedScale;
	}

	protected virtual void Update () {
		// The offset is taken from the drag start and not from the last frame, so each frame
		// recomputes sizes from the stored originals.
		if (isStretching && Input.mousePosition != origMousePos) {
			mouseDelta = Input.mousePosition - origMousePos;
			float deltaX = mouseDelta.x * scaleVector.x;
			ApplySize (deltaX);
		}
	}

	public virtual float GetMinSize () {
		return minSize;
	}

	/// <summary>
	/// Empty hooks called at drag start on this element and its neighbour, before any clamping uses
	/// minSize and maxSize.
	/// </summary>
	protected virtual void SetMinSize () {
	}

	public virtual float GetMaxSize () {
		return maxSize;
	}

	protected virtual void SetMaxSize () {
	}

	protected virtual void ApplySize (float deltaX) {
		// Clamp example: origSize 100, minSize 35, deltaX -80 gives 20, which becomes 35, and
		// deltaX becomes -65.
		float newSize = deltaX + origSize.x;
		if (newSize < minSize) {
			deltaX = minSize - origSize.x;
			newSize = minSize;
		}
		else if (newSize > maxSize) {
			deltaX = maxSize - origSize.x;
			newSize = maxSize;
			Debug.Log ("Max size reached");
		}

		StretchableElement neighbour = null;
		if (scaleVector.x > 0 && nextNeighbour != null)
			neighbour = nextNeighbour;
		else if (scaleVector.x < 0 && prevNeighbour != null)
			neighbour = prevNeighbour;

		if (neighbour != null) {
			// Growth first fills the gap; Mathf.Min(0, ...) means the neighbour only ever shrinks.
			// Example: gap 10, deltaX 30 gives gapRemaining -20, so a 150-wide neighbour becomes
			// 130.
			float gapRemaining = gapSize - deltaX;
			Debug.Log ("Delta x: " + deltaX);
			Debug.Log ("Gap Remaining: " + gapRemaining);
			float neighbourNewSize = origNeighbourSize.x + Mathf.Min (0, gapRemaining);
			neighbourNewSize = Mathf.Round (neighbourNewSize);
			// When the neighbour would drop below its minimum, it is held at the minimum and this
			// element takes only what the neighbour gave up plus the gap. Example: neighbour 50,
			// min 35, gap 10, origSize 100 gives deltaX 15 and newSize 125.
			if (neighbourNewSize < neighbour.minSize && newSize > origSize.x) {
				Debug.Log ("New size is smaller than minimum: " + neighbourNewSize + " vs " + neighbour.minSize);
				neighbourNewSize = neighbour.minSize;
				deltaX = origNeighbourSize.x - neighbourNewSize;
				newSize = deltaX + origSize.x + gapSize;
			}
			// The neighbour keeps the height it had at drag start.
			neighbour.rect.sizeDelta = new Vector2 (neighbourNewSize, origNeighbourSize.y);
		}

		rect.sizeDelta = new Vector2(newSize, rect.sizeDelta.y);
	}

}
