/*
 * Draws a path in UI space as pooled segment, corner and arrow objects cloned from templates, with
 * optional start and end markers. DrawLine calls Pathfind to fill the point lists and then
 * UpdateElements to lay out the pieces. The base Pathfind clears the lists and records only the
 * rounded start point; Pathfind is virtual. Initialize must run before drawing, because it fetches
 * the RectTransform and CanvasGroup. CheckForRepath redraws between the current endpoints when a
 * changed grid node lies on or next to the path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_LineRenderer : MonoBehaviour {
	/// <summary>
	/// Key points are where the line starts, ends or turns, and each one is also in allPoints.
	/// </summary>
	public List<Vector2> keyPoints = new List<Vector2> (), allPoints = new List<Vector2> ();
	protected string id;
	[SerializeField] protected RectTransform lineTemplate, cornerTemplate, arrowTemplate, pointTemplate;
	/// <summary>
	/// The pools grow on demand and are never shrunk; spare objects are deactivated instead.
	/// </summary>
	protected List<UI_LineRendererElement> lines = new List<UI_LineRendererElement> (), corners = new List<UI_LineRendererElement> (), arrows = new List<UI_LineRendererElement> ();
	protected BasePanel panel;
	protected IGridHandler grid;
	protected RectTransform startPoint, endPoint;
	protected RectTransform rect;
	private CanvasGroup cg;

	public string ID { get { return id; } }

	public void Initialize (BasePanel panel, IGridHandler gridHandler) {
		rect = GetComponent<RectTransform> ();
		this.panel = panel;
		grid = gridHandler;
		cg = GetComponent<CanvasGroup> ();
	}

	public void DrawLine (string id, Vector2 startPos, Vector2 endPos) {
		this.id = id;
		Pathfind (startPos, endPos);
		UpdateElements ();
	}

	public void ShowLine () {
		if (!gameObject.activeSelf)
			gameObject.SetActive (true);
	}

	public void HideLine () {
		gameObject.SetActive (false);
	}

	public void SetTransparency (float alpha) {
		cg.alpha = alpha;
	}

	public void SetGlowActive (bool active) {
		Debug.Log ("Attempting to set glow active: " + active);
		for (int a = 0; a < lines.Count; a++)
			lines[a].SetGlowActive (active);
		for (int a = 0; a < corners.Count; a++)
			corners[a].SetGlowActive (active);
		for (int a = 0; a < arrows.Count; a++)
			arrows[a].SetGlowActive (active);
		rect.SetAsLastSibling ();
	}

	public virtual void Pathfind (Vector2 startPos, Vector2 endPos) {
		ClearPoints ();
		// Rounding to whole units lets these points match grid nodes exactly in CheckForRepath's
		// Contains test.
		startPos.x = Mathf.Round (startPos.x);
		startPos.y = Mathf.Round (startPos.y);
		endPos.x = Mathf.Round (endPos.x);
		endPos.y = Mathf.Round (endPos.y);

		AddPoint (startPos, true);
	}

	public void CheckForRepath (Vector2 affectedNode) {
		Debug.Log ("Checking nodes around " + affectedNode);
		// The affected node plus its four neighbours one GRID_UNIT away.
		Vector2 [] nodes = new Vector2[] { affectedNode, affectedNode + (Vector2.right * UI_KnowledgePanel.GRID_UNIT), affectedNode + (Vector2.up * UI_KnowledgePanel.GRID_UNIT), affectedNode + (Vector2.left * UI_KnowledgePanel.GRID_UNIT), affectedNode + (Vector2.down * UI_KnowledgePanel.GRID_UNIT) };
		bool foundMatch = false;
		for (int a = 0; a < nodes.Length; a++) {
			if (allPoints.Contains (nodes[a])) {
				// Requires at least one key point; the first and last are read before Pathfind
				// clears the lists.
				Pathfind (keyPoints[0], keyPoints[keyPoints.Count - 1]);
				UpdateElements ();
				foundMatch = true;
				break;
			}
		}
		Debug.Log ("Found match? " + foundMatch);
	}

	protected void ClearPoints () {
		keyPoints.Clear ();
		allPoints.Clear ();
	}

	protected void AddPoint (Vector2 point, bool keyPoint = false) {
		if (keyPoint)
			keyPoints.Add (point);
		allPoints.Add (point);
	}

	protected void RemovePoint (Vector2 point) {
		keyPoints.RemoveAll (v => v == point);
		allPoints.RemoveAll (v => v == point);
	}
	
	/// <summary>
	/// The order matters: corners read the line rotations that UpdateLines sets, and arrows are
	/// parented to the lines.
	/// </summary>
	protected virtual void UpdateElements () {
		UpdateLines ();
		UpdateCorners ();
		UpdateArrows ();
		UpdatePoints ();
	}

	protected virtual void UpdateLines () {
		// N key points need N-1 segments, so only the missing ones are cloned.
		for (int a = lines.Count; a < keyPoints.Count - 1; a++) {
			lines.Add (Instantiate (lineTemplate.gameObject, rect).GetComponent<UI_LineRendererElement> ());
			lines[a].Initialize ();
			lines[a].name = "Line " + lines[a].name;
		}
		float cornerSize = cornerTemplate.sizeDelta.x;
		float cornerSize_half = cornerTemplate.sizeDelta.x * 0.5f;
		for (int a = 0; a < keyPoints.Count - 1 && a < lines.Count; a++) {
			RectTransform line = lines[a].rect;
			Vector2 dir = keyPoints[a + 1] - keyPoints[a];
			float x = Mathf.Abs (dir.x), y = Mathf.Abs (dir.y);
			float dist = 0;
			// Each segment is treated as horizontal or vertical by its larger component. Example:
			// dir (0,-30) gives a rotation of 270 and a length of 30.
			if (x > y) {
				if (dir.x > 0)
					line.transform.localEulerAngles = new Vector3 (0, 0, 0);
				else
					line.transform.localEulerAngles = new Vector3 (0, 0, 180);
				dist = x;
			}
			else {
				if (dir.y > 0)
					line.transform.localEulerAngles = new Vector3 (0, 0, 90);
				else
					line.transform.localEulerAngles = new Vector3 (0, 0, 270);
				dist = y;
			}
			// The first segment starts on its key point and loses half a corner; later segments
			// start half a corner in and lose a full corner. Example: corner 10 and distance 100
			// give 95 for the first and 90 for the rest.
			if (a == 0) {
				line.anchoredPosition = keyPoints[a];
				dist -= cornerSize_half;
			}
			else {
				line.anchoredPosition = keyPoints[a] + dir.normalized * cornerSize_half;
				dist -= cornerSize;
			}
			line.sizeDelta = new Vector2 (dist, line.sizeDelta.y);
			line.gameObject.SetActive (true);
		}
		for (int a = keyPoints.Count - 1; a < lines.Count; a++)
			lines[a].gameObject.SetActive (false);
	}

	protected virtual void UpdateCorners () {
		float angle = 0;
		for (int a = corners.Count; a < keyPoints.Count - 1; a++) {
			UI_LineRendererElement corner = Instantiate (cornerTemplate.gameObject, rect).GetComponent<UI_LineRendererElement> ();
			corner.Initialize ();
			corners.Add (corner);
			corner.name = "Corner " + corners.Count;
		}
		// One corner for each inner key point a+1, rotated from the two adjoining segment angles.
		for (int a = 0; a < keyPoints.Count - 2 && a < corners.Count; a++) {
			angle = GetCornerAngle (lines[a].rect.localEulerAngles.z, lines[a + 1].rect.localEulerAngles.z);
			corners[a].rect.localEulerAngles = new Vector3 (0, 0, angle);
			corners[a].rect.anchoredPosition = keyPoints[a + 1];
			corners[a].gameObject.SetActive (true);
		}
		// Max(0, ...) keeps the start index at zero or above when there are fewer than two key
		// points.
		for (int a = Mathf.Max(0, keyPoints.Count - 2); a < corners.Count; a++)
			corners[a].gameObject.SetActive (false);
	}

	protected virtual void UpdateArrows () {
		if (arrowTemplate == null)
			return;

		// Arrows are pooled to match every line, including inactive ones.
		for (int a = arrows.Count; a < lines.Count; a++) {
			UI_LineRendererElement arrow = Instantiate (arrowTemplate, rect).GetComponent<UI_LineRendererElement> ();
			arrow.Initialize ();
			arrows.Add (arrow);
			arrow.name = "Arrow " + arrows.Count;
		}
		for (int a = 0; a < lines.Count; a++) {
			// Parented to its line with zero offset and rotation, so the arrow follows the line's
			// direction; arrows on inactive lines are hidden along with their parent.
			arrows[a].rect.SetParent (lines[a].rect);
			arrows[a].rect.localEulerAngles = Vector3.zero;
			arrows[a].rect.anchoredPosition = Vector2.zero;
			arrows[a].gameObject.SetActive (true);
		}
		for (int a = lines.Count; a < arrows.Count; a++)
			arrows[a].gameObject.SetActive (false);
	}

	protected virtual void UpdatePoints () {
		if (pointTemplate == null)
			return;

		if (startPoint == null)
			startPoint = Instantiate (pointTemplate, rect);
		// Needs at least one key point; with exactly one, both markers sit on the same spot.
		startPoint.anchoredPosition = keyPoints[0];
		startPoint.name = "Start Point";
		startPoint.gameObject.SetActive (true);
		if (endPoint == null)
			endPoint = Instantiate (pointTemplate, rect);
		endPoint.anchoredPosition = keyPoints[keyPoints.Count - 1];
		endPoint.name = "End Point";
		endPoint.gameObject.SetActive (true);
	}

	/// <summary>
	/// Maps incoming and outgoing segment rotations to a corner rotation. Example: 0 then 90
	/// (right, then up) gives 0; any pair not listed gives 0.
	/// </summary>
	protected float GetCornerAngle (float startAngle, float endAngle) {
		if (startAngle == 0) {
			if (endAngle == 90)
				return 0;
			else if (endAngle == 270)
				return 90;
		}
		else if (startAngle == 90) {
			if (endAngle == 180)
				return 90;
			else if (endAngle == 0)
				return 180;
		}
		else if (startAngle == 180) {
			if (endAngle == 270)
				return 180;
			else if (endAngle == 90)
				return 270;
		}
		else if (startAngle == 270) {
			if (endAngle == 0)
				return 270;
			else if (endAngle == 270) {
				return 0;
			}
		}
		return 0;
	}

	public void OnTooltipTriggered () {
		// The tooltip receives the line's position scaled to a 1920x1080 reference.
		panel.OnTooltipTriggered (id, ConvertPosition (rect.position), Vector2.zero);
	}

	public void OnTooltipHidden () {
		panel.OnTooltipHidden ();
	}

	protected Vector2 ConvertPosition (Vector2 pos) {
		Vector2 result = pos;
		// Example: on a screen 3840 pixels wide, x 1000 becomes 500.
		result.x *= 1920f / Screen.width;
		result.y *= 1080f / Screen.height;
		return result;
	}
}
