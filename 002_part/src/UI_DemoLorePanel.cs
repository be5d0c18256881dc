/*
 * Displays a lore string and, when hidden, tells the UI manager to start the level, so closing the
 * panel begins play.
 */
using UnityEngine;
using TMPro;

public class UI_DemoLorePanel : BasePanel
{
    [SerializeField] private TextMeshProUGUI text;

    public void Show(string loreText)
    {
        base.Show();
        text.text = loreText;
    }

    public override void Hide()
    {
        base.Hide();
        uiManager.OnLevelStart();
    }
}
