/*
 * Tooltip panel that moves to a given anchored position and pivot, aligns its layout to the pivot,
 * and keeps itself inside a 1920-unit-wide area.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_TooltipPanel : BasePanel
{
	[SerializeField]
	protected TextMeshProUGUI mainText;
	[SerializeField]
	private LayoutGroup layoutGroup;
	[SerializeField]
	private RectTransform background;

	public override void Initialize()
	{
		base.Initialize();
		if (layoutGroup == null)
		{
			layoutGroup = GetComponent<LayoutGroup>();
		}
	}

	public virtual void Show(string text, Vector2 pos, Vector2 pivot)
	{
		Show();
		rect.pivot = pivot;

		// Clamps the right edge to 1920 using the size from before the new text; e.g. x=1800 with
		// width 300 becomes 1620.
		if(pos.x + rect.sizeDelta.x > 1920)
        {
			pos.x = 1920 - rect.sizeDelta.x;
        }

		rect.anchoredPosition = pos;

		layoutGroup.childAlignment = ConvertPivotToAlignment(pivot);
		mainText.text = text;
		// Forces the layout to rebuild now, so the background size checked below matches the new
		// text.
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
		
		// Pushes the panel right when half the background width would cross x=0; e.g. x=50 with
		// background width 200 becomes 100.
		if(background && rect.anchoredPosition.x - background.sizeDelta.x * 0.5f < 0)
        {
			rect.anchoredPosition = new Vector2(background.sizeDelta.x * 0.5f, rect.anchoredPosition.y);
        }
	}

	public void AssignTooltipText(string text)
	{
		mainText.text = text;
	}

	/// <summary>
	/// Maps the nine exact corner, edge and centre pivots to matching TextAnchor values; any other
	/// pivot, e.g. (0.3, 0.7), falls back to MiddleCenter.
	/// </summary>
	public static TextAnchor
ConvertPivotToAlignment(Vector2 v)
	{
		if (v == Vector2.zero)
			return TextAnchor.LowerLeft;
		if (v.x == .5f && v.y == 0f)
			return TextAnchor.LowerCenter;
		if (v == Vector2.right)
			return TextAnchor.LowerRight;
		if (v.x == 0f && v.y == .5f)
			return TextAnchor.MiddleLeft;
		if (v.x == .5f && v.y == .5f)
			return TextAnchor.MiddleCenter;
		if (v.x == 1f && v.y == .5f)
			return TextAnchor.MiddleRight;
		if (v == Vector2.up)
			return TextAnchor.UpperLeft;
		if (v.x == .5f && v.y == 1f)
			return TextAnchor.UpperCenter;
		if (v == Vector2.one)
			return TextAnchor.UpperRight;

		return TextAnchor.MiddleCenter;
	}
}
