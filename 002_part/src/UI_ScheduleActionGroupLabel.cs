/*
 * Passes clicks on this label to its group's OnPointerClick handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_ScheduleActionGroupLabel : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] protected UI_ScheduleActionGroup group;
    public void OnPointerClick(PointerEventData data)
    {
        group.OnPointerClick(data);
    }
}
