using System;
using UnityEngine;

/// <summary>
/// One portrait of an actor: an expression id and its sprite.
/// </summary>
[Serializable]
public class PortraitEntry
{
    public string id;
    public Sprite sprite;
}
