/*
 * Shows or hides a notification marker by enabling its Image; Initialize starts it hidden, and
 * OnUpdateBadge maps true to show and false to hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_NotificationBadge : MonoBehaviour
{
    [SerializeField] Image badgeImage;

    public void Initialize()
    {
        OnHideBadge();
    }

    public void OnUpdateBadge(bool show)
    {
        if (show)
            OnShowBadge();
        else
            OnHideBadge();
    }

    public void OnShowBadge()
    {
        badgeImage.enabled = true;
    }

    public void OnHideBadge()
    {
        badgeImage.enabled = false;
    }
}
