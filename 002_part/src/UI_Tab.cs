/*
 * Tab button that swaps its Image sprite among selected, unselected, hover and disabled, and
 * invokes onClickEvent on a left click while interactable. Initialize must run before SetTabActive
 * or the Interactable setter, since both write to the cached Image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_Tab : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler,IPointerExitHandler
{
    [SerializeField] private UnityEvent onClickEvent = new UnityEvent(); 

    [SerializeField] private Sprite selected;
    [SerializeField] private Sprite unselected;
    [SerializeField] private Sprite hover;
    [SerializeField] private Sprite disabled;
    [SerializeField] private GameObject notificationBadge;

    private bool interactable = true;
    private bool isActive;
    private Image image;
    public bool Interactable { 
        get { return interactable; }
        set {
            interactable = value;
            // Disabled takes precedence over everything, and after that an active tab shows the
            // selected sprite.
            image.sprite = (interactable ? (isActive ? selected : unselected) : disabled); }}

    public void Initialize()
    {
        image = GetComponent<Image>();
    }

    public void SetTabActive(bool active)
    {
        isActive = active;
        UpdateSprite(false);
     }

    public void OnPointerClick(PointerEventData data)
    {
        if (!interactable)
            return;

        if(data.button == PointerEventData.InputButton.Left)
            onClickEvent.Invoke();
    }
    
    public void OnPointerEnter(PointerEventData data)
    {
        if (!interactable)
            return;
        UpdateSprite(true);
    }

    public void OnPointerExit(PointerEventData data)
    {
        UpdateSprite(false);
    }

    public void SetBadge(bool active)
    {
        // Toggles the separate badge object and does not affect the sprite.
        notificationBadge.SetActive(active);
    }

    private void UpdateSprite(bool onHover)
    {
        if(onHover)
            image.sprite = (interactable ? (isActive ? selected : hover) : disabled);
        else
            image.sprite = (interactable ? (isActive ? selected : unselected) : disabled);
    }
}
