/*
 * Shows the panel with its label text converted to upper case.
 */
using TMPro;
using UnityEngine;

public class UI_OverlayPanel : BasePanel
{
    [SerializeField]
    private TextMeshProUGUI label;

    public void Show(string labelText)
    {
        label.text = labelText.ToUpper();
        base.Show();
    }
}
