/*
 * Each time it is enabled, moves its RectTransform vertically to the schedule height the panel
 * reports for actorID and keeps its x; Awake caches the rect before that first happens.
 */
using UnityEngine;
using UnityEngine.Events;

using Chronosight;

public class UI_ScheduleBasedPositionAdjustor : MonoBehaviour
{
    [SerializeField] private string actorID;
    [SerializeField] private UI_SchedulePanel schedulePanel;

    private RectTransform rect;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    public void OnEnable()
    {
        rect.position = new Vector2(rect.position.x, schedulePanel.GetHeightOfScheduleByActorID(actorID));
    }
    
}
