/*
 * Schedule panel subclass that adds no members of its own.
 */
using UnityEngine;

public class UI_ScheduleGameplayPanel : UI_SchedulePanel
{
}
