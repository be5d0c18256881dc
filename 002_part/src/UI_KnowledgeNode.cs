/*
 * Gives a knowledge node the data's icon as its sprite, falling back to the image's own sprite
 * when there is none, and sizes the image to that sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class UI_KnowledgeNode : UI_Node
{
    public override void AssignData(KnowledgeData data)
    {
        base.AssignData(data);

        // Without an image, the method returns before the label is enabled or any resizing
        // happens.
        if (nodeImage == null)
        {
            return;
        }

        if (data != null && data.icon != null)
        {
            nodeImage.overrideSprite = data.icon;
        }
        else
        {
            // Clearing the override shows the image's base sprite again.
            nodeImage.overrideSprite = null;
        }
        nodeNameLabel.enabled = true;

        nodeImage.SetNativeSize();
    }

    public override void OnSelected()
    {
        base.OnSelected();
    }
}
