/*
 * Title card panel that activates itself, shows the display title looked up for a level id, and
 * plays its show animation.
 */
using UnityEngine;
using TMPro;

public class UI_TitleCardPanel : BasePanel
{
	[SerializeField]
	private TextMeshProUGUI titleText;
	[SerializeField]
	private StaticLevelLoadTextData levelLoadTextData;

	public void Show(string levelID)
	{
		gameObject.SetActive(true);
		titleText.text = levelLoadTextData.GetLevelDisplayTitle(levelID);
		animator.Play("Show");
		animator.SetBool("Show", true);
	}
}
