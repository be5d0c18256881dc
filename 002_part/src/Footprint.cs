/*
 * Pairs a spawned footprint object with a countdown that flags it as expired.
 */
using UnityEngine;

public class Footprint
{
    public GameObject _object;
    public float time;
    public bool expired;
    
    public Footprint(GameObject footprintInstance, float duration)
    {
        _object = footprintInstance;
        time = duration;
        expired = false;
    }

    public void UpdateFootprint(float dt)
    {
        time -= dt;
        // Expiry is flagged only while the countdown is between 0 and -1.
        if (time <= 0.0f && time >= -1.0f)
        {
            expired = true;
        }
    }
}
