/*
 * Turns link tags in a TextMeshPro text into hover tooltips and clickable entries. While the
 * pointer is over the object, LateUpdate finds the link under the mouse, recolours its characters
 * and asks the dialogue panel to show a tooltip, undoing this when the pointer leaves the link or
 * the object. A click passes the link id and text to the callback given to Initialize. Initialize
 * must run before any hover, as it sets the text component, panel and callback. A text change
 * resets the selection so that a stale link index is not reused.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class TMPro_TextSelector : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	private TextMeshProUGUI m_TextMeshPro;
	private int m_selectedLink = -1; //-1 = none selected
	private bool isHoveringObject = false;
	private UnityAction<string, string> onLinkClicked;
	[SerializeField]
	public Color32 unselectedLinkColour;
	[SerializeField]
	private Color32 selectedLinkColor;
	protected UI_DialoguePanel panel;
	[SerializeField]
	protected Vector2 tooltipOffset;
	[SerializeField]
	protected Vector2 tooltipPivot;

	public void Initialize(UI_DialoguePanel panel, UnityAction<string, string> onLinkClicked)
	{
		this.panel = panel;
		m_TextMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
		this.onLinkClicked = onLinkClicked;
	}

	void OnEnable()
	{
		// Added on enable and removed on disable, so the global TextMeshPro event stops calling
		// this component while it is disabled.
		TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
	}

	void OnDisable()
	{
		TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
	}

	void ON_TEXT_CHANGED(Object obj)
	{
		if (obj == m_TextMeshPro)
		{
			m_selectedLink = -1;
			isHoveringObject = false;
		}
	}

	void LateUpdate()
	{
		if (isHoveringObject)
		{
			// A null camera suits a Screen Space Overlay canvas; -1 means no link is under the
			// mouse.
			int linkIndex = TMPro.TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, Input.mousePosition, null);

			if (m_selectedLink != -1) // If a link is already selected.
			{
				// Moving straight from one link to another unselects the old one first, so at most
				// one link is coloured and one tooltip shown.
				if (linkIndex == -1 || linkIndex != m_selectedLink)
				{
					UnselectLink();
				}
			}

			if (linkIndex != -1 && linkIndex != m_selectedLink)
			{
				SelectLink(linkIndex);
			}
		}
	}

	void SelectLink(int linkIndex)
	{
		m_selectedLink = linkIndex;
		Vector3 pos = Vector3.zero;

		// Converts the mouse position to a world point on the text's rectangle; the tooltip is
		// placed from it.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(m_TextMeshPro.rectTransform, Input.mousePosition, null, out pos);

		ApplyColourToLinkText(selectedLinkColor);
		OnTooltipTriggered(pos);
	}

	void UnselectLink()
	{
		ApplyColourToLinkText(unselectedLinkColour);
		panel.OnTooltipHidden();
		m_selectedLink = -1;
	}

	void ClickLink()
	{
		if (m_selectedLink != -1)
		{
			var linkInfo = m_TextMeshPro.textInfo.linkInfo[m_selectedLink];
			onLinkClicked.Invoke(linkInfo.GetLinkID(), linkInfo.GetLinkText());
			// Clearing the hover flag stops LateUpdate from picking links again until the next
			// pointer enter.
			m_selectedLink = -1;
			isHoveringObject = false;
			panel.OnTooltipHidden();
		}
	}

	public void ResetTextColour()
	{
		if (m_selectedLink != -1)
		{
			// Restores the text's base colour to the selected link while leaving the selection
			// itself in place.
			ApplyColourToLinkText(m_TextMeshPro.color);
		}
	}

	void ApplyColourToLinkText(Color32 c)
	{
		TMP_LinkInfo linkInfo = m_TextMeshPro.textInfo.linkInfo[m_selectedLink];

		for (int i = 0; i < linkInfo.linkTextLength; i++)
		{
			int characterIndex = linkInfo.linkTextfirstCharacterIndex + i;

			int meshIndex = m_TextMeshPro.textInfo.characterInfo[characterIndex].materialReferenceIndex;
			int vertexIndex = m_TextMeshPro.textInfo.characterInfo[characterIndex].vertexIndex;
			Color32[] vertexColors = m_TextMeshPro.textInfo.meshInfo[meshIndex].colors32;

			// A vertex index of 0 past the first character is skipped, so it does not overwrite
			// the quad at the start of the mesh.
			if (vertexIndex == 0 && characterIndex != 0)
				continue;

			// Each visible character is a quad of four vertices starting at vertexIndex.
			vertexColors[vertexIndex + 0] = c;
			vertexColors[vertexIndex + 1] = c;
			vertexColors[vertexIndex + 2] = c;
			vertexColors[vertexIndex + 3] = c;
		}

		// Pushes the edited vertex colours to the mesh; without this the recolour would not
		// appear.
		m_TextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		isHoveringObject = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (m_selectedLink != -1)
		{
			UnselectLink();
		}
		isHoveringObject = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		ClickLink();
	}

	/// <summary>
	/// Adding tooltipOffset works on x and y only, since the Vector3 world point loses its z on
	/// conversion to the Vector2 parameter.
	/// </summary>
	public void OnTooltipTriggered(Vector2 pos)
	{
		TMP_LinkInfo linkInfo = m_TextMeshPro.textInfo.linkInfo[m_selectedLink];
		panel.OnTooltipTriggered(linkInfo.GetLinkText(), pos + tooltipOffset, tooltipPivot);
	}
}
