/*
 * Moves this object to remote's position and rotation when the window opens, and back to its Awake
 * position when it closes. teleported limits this to one move per change of the flag, and rotation
 * is not put back on return.
 */
using UnityEngine;

public class TimeBasedTeleport : TimeBasedComponent
{
    public Transform remote;

    Vector3 localPos;
    bool teleported;

    private void Awake()
    {
        localPos = transform.position;
    }

    protected override void TimeUpdate(bool enable, float curTime)
    {
        if (teleported)
        {
            if (!enable)
            {
                teleported = false;
                transform.position = localPos;
            }
        }
        else if (enable)
        {
            teleported = true;
            transform.position = remote.position;
            transform.rotation = remote.rotation;
        }
    }
}
