/*
 * Serializable list of labelled waypoints. The labelled constructor marks each point as a
 * keypoint, while the empty constructor leaves isKeypoint false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WaypointData
{
    public List<Waypoint> waypoints = new List<Waypoint>();
}

[Serializable]
public class Waypoint
{
    [SerializeField]
    public string label;
    [SerializeField]
    public Vector3 point;
    [SerializeField]
    public bool isKeypoint;

    public Waypoint() { }

    public Waypoint(string label, Vector3 point)
    {
        this.label = label;
        this.point = point;
        isKeypoint = true;
    }
}
