/*
 * Holds a dialogue background image and will not show until a sprite has been assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BackgroundPanel : BasePanel
{
    [SerializeField] Image dialogueBackgroundImage;
    public void AssignBackground(Sprite sprite) {
        dialogueBackgroundImage.sprite = sprite;
    }

    public override void Show() {
        if(dialogueBackgroundImage.sprite == null) { return; }
        base.Show();
    }
}
