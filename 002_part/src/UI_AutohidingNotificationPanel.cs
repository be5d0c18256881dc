/*
 * Sets the notification text and then shows the auto-hiding panel.
 */
using UnityEngine;
using TMPro;

public class UI_AutohidingNotificationPanel : UI_AutoHidingPanel
{
	[SerializeField] TextMeshProUGUI textLabel;

	public void Show(string text)
	{
		textLabel.text = text;
		Show();
	}
}
