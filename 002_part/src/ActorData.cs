/*
 * Serializable record of one actor: its name as ID, its schedules with GenerateLocIDs called on
 * each, its recorded snapshots cut to the schedule count, and a copy of the waypoints list from
 * its ActorScheduleController.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActorData
{
    public string id;
    public List<SnapshotData> snapshotDataList;
    public List<WaypointData> waypointDataList;
    public List<ScheduleData> scheduleDataList;

    /// <summary>
    /// Leaves id and every list null.
    /// </summary>
    public ActorData()
    {

    }

    public ActorData(RecordableActor actor)
    {
        id = actor.name;
        scheduleDataList = actor.GetScheduleDataList();
        for (int i = 0; i < scheduleDataList.Count; i++)
        {
            scheduleDataList[i].GenerateLocIDs();
        }
        snapshotDataList = new List<SnapshotData>();
        // The loop stops at the shorter list, so 5 snapshots and 3 schedules keep only the first 3
        // snapshots.
        for (int i = 0; (i < actor.time.snapshotDataList.Count && i < scheduleDataList.Count); i++)
        {
            snapshotDataList.Add(actor.time.snapshotDataList[i]);
        }
        waypointDataList = new List<WaypointData>();
        waypointDataList.AddRange(actor.GetComponent<ActorScheduleController>().waypointsList);
    }
}
