using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An actor's portraits by expression id, plus where the exorcism and sanctum glows sit on them.
/// Initialize builds dict from the serialized list.
/// </summary>
[Serializable]
public class PortraitPool
{
    public List<PortraitEntry> portraits = new List<PortraitEntry>();
    public Vector3 exorcismGlowOffset;
    public Vector2 sanctumExitGlowOffset;

    [NonSerialized]
    public Dictionary<string, PortraitEntry> dict = new Dictionary<string, PortraitEntry>();

    public PortraitPool() { }

    public PortraitPool(PortraitPool pool)
    {
        portraits = new List<PortraitEntry>(pool.portraits);
        exorcismGlowOffset = pool.exorcismGlowOffset;
        sanctumExitGlowOffset = pool.sanctumExitGlowOffset;
        Initialize();
    }

    public void Initialize()
    {
        dict = new Dictionary<string, PortraitEntry>();
        for (int i = 0; i < portraits.Count; i++)
        {
            if (portraits[i] != null && !string.IsNullOrEmpty(portraits[i].id))
                dict[portraits[i].id] = portraits[i];
        }
    }
}
