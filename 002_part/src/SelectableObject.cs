/*
 * Receives mouse-over callbacks and returns early when the pointer is over a UI element, doing
 * nothing else.
 */
using UnityEngine;

public class SelectableObject : MonoBehaviour
{
    public void OnMouseEnter()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
    }

    public void OnMouseExit()
    {
    }
}
