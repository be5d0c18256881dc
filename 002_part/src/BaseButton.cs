/*
 * Holds an optional label and icon and keeps each one visible only while it has content,
 * refreshing visibility after every assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseButton : MonoBehaviour
{
    [SerializeField] protected Text text;
    [SerializeField] protected Image icon;
    [SerializeField] protected Image bg;

    public void AssignText(string _text)
    {
        if(text == null) return;
        text.text = _text;
        UpdateButtonState();
    }

    public void AssignIcon(Sprite sprite)
    {
        if (icon == null) return;
        icon.sprite = sprite; 
        UpdateButtonState();
    }

    public void UpdateButtonState()
    {
        // A null or empty string hides the label and a null sprite hides the icon, so clearing the
        // content also hides the element.
        if (text != null) text.enabled = !string.IsNullOrEmpty(text.text);
        if (icon != null) icon.enabled = icon.sprite != null;
    }
}
